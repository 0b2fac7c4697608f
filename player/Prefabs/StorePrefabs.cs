// The economy's popups on the Base scene: the level info popup with its five boosters, the coin store, the settings with their
// sound and music toggles; and the art of each item (Items/<name>) that the purchase and reward popups show.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class StorePrefabs
{
    public static void Register()
    {
        foreach (JToken item in JArray.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Items.json"))))
        {
            string name = (string)item["name"];
            Engine.RegisterResource("Items/" + name, Engine.Prefab(() => Build.Object(name + "Art", null, typeof(Image))));
        }
    }

    public static List<PopupConfig> Popups()
    {
        return new List<PopupConfig>
        {
            new PopupConfig { key = "LevelInfoPopup", popupPrefab = LevelInfo() },
            new PopupConfig { key = "SettingsPopup", popupPrefab = Settings() },
            new PopupConfig { key = "PurchasingPopup", popupPrefab = CoinStore() },
        };
    }

    // Play, close, the character picker and a toggle for each booster, with its price, or its free uses when the player has some.
    private static GameObject LevelInfo()
    {
        AnimatorPopup popup = BasePrefabs.Popup(typeof(LevelInfoPopup), "LevelInfoPopup", null, "Level 1");
        Build.Set(popup, "m_boosterButtons", new[]
        {
            BoosterToggle(popup, Booster.ExtraTime, "+{0} seconds", "PreGame_BoosterTitleA"),
            BoosterToggle(popup, Booster.SuperFill, "Start with a full super", "PreGame_BoosterTitleB"),
            BoosterToggle(popup, Booster.BonusScore, "Bonus score", "PreGame_BoosterTitleC"),
            BoosterToggle(popup, Booster.DoubleBoxes, "Double the goodie boxes", "PreGame_BoosterTitleD"),
            BoosterToggle(popup, Booster.RainbowQueue, "{0} rainbow bubbles"),
        });
        return popup.gameObject;
    }

    private static BoosterDataSet BoosterToggle(Component popup, Booster booster, string tooltip, string label = null)
    {
        var set = new BoosterDataSet { booster = booster, TooltipText = tooltip };
        set.toggle = Build.Object(booster + "Booster", popup.transform, typeof(Toggle)).GetComponent<Toggle>();
        set.priceMark = Build.Object(booster + "Price", set.toggle.transform).transform;
        set.priceText = Build.Object(booster + "PriceText", set.priceMark, typeof(Text)).GetComponent<Text>();
        set.freeMark = Build.Object(booster + "Free", set.toggle.transform).transform;
        set.freeText = Build.Object(booster + "FreeText", set.freeMark, typeof(Text)).GetComponent<Text>();
        if (label != null)
        {
            Build.Make<PacPopTextLocalizer>(Build.Object(booster + "Label", set.toggle.transform, typeof(Text)), "id", label);
        }
        return set;
    }

    // The sound and music toggles, each showing whether it is on, and the Facebook connect (or log out) button.
    private static GameObject Settings()
    {
        AnimatorPopup popup = BasePrefabs.Popup(typeof(SettingsPopup), "SettingsPopup", null, "Settings");
        foreach (Toggle toggle in popup.GetComponentsInChildren<Toggle>(true))
        {
            Build.Add<Text>(toggle.gameObject);
            Build.Add<ToggleState>(toggle.gameObject);
        }
        FacebookButton facebook = SocialPrefabs.FacebookButton(popup.transform);
        Build.Set(facebook, "m_placement", FacebookButtonPlacement.Settings);
        Build.Set(popup, "m_facebookButton", facebook);
        return popup.gameObject;
    }

    // Four coin packs bought with gems.
    private static GameObject CoinStore()
    {
        AnimatorPopup popup = BasePrefabs.Popup(typeof(PurchasingPopup), "PurchasingPopup", null, "Coin store");
        var store = (PurchasingPopup)popup;
        for (int i = 1; i <= 4; i++)
        {
            GameObject pack = Build.Object("CoinPack" + i, popup.transform);
            Button buy = Build.Object("BuyCoinPack" + i, pack.transform, typeof(Button)).GetComponent<Button>();
            store.items.Add(Build.Make<PurchasingPopupButton>(pack, "m_button", buy,
                "m_currencyText", Build.Object("CoinPack" + i + "Amount", pack.transform, typeof(Text)).GetComponent<Text>(),
                "m_priceText", Build.Object("CoinPack" + i + "Price", pack.transform, typeof(Text)).GetComponent<Text>()));
        }
        return popup.gameObject;
    }
}
