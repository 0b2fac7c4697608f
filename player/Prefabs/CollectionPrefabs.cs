// The emoji collection: the collection screen (one page a set, its emojis' progress, the unlock popup) and the rescued emoji
// that flies from the world map's Play button to the HUD.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class CollectionPrefabs
{
    // The pages in the order the screen cycles them; the mission rewards open Gene's (3) and JailBreak's (6).
    private static readonly EmojiLocationEnum[] Order =
    {
        EmojiLocationEnum.Textopolis, EmojiLocationEnum.HiFive, EmojiLocationEnum.Animals, EmojiLocationEnum.Gene,
        EmojiLocationEnum.Food, EmojiLocationEnum.Technology, EmojiLocationEnum.JailBreak, EmojiLocationEnum.Music,
    };

    // Each emoji's in-game and sticker art where the rescue service loads it (Emojis/<set>/<name>), and the default art.
    public static void Register()
    {
        string file = Path.Combine(Application.dataPath, "Resources", "PlaceholderLevelData", "EmojiData.json");
        foreach (JToken emoji in JObject.Parse(File.ReadAllText(file))["EmojisData"])
        {
            string set = "Emojis/" + (EmojiLocationEnum)(int)emoji["EmojiSetLocation"] + "/";
            int frames = (bool)emoji["IsAnimated"] ? (int)emoji["NumOfFrames"] : 0;
            for (int frame = frames > 0 ? 1 : 0; frame <= frames; frame++)
            {
                string suffix = frame > 0 ? frame.ToString("000") : "";
                Art(set + emoji["InGameTextureName"] + suffix);
                Art(set + emoji["StickerTextureName"] + suffix);
            }
        }
        Art("Emojis/DefaultInGame");
        Art("Emojis/DefaultSticker");
    }

    private static void Art(string path)
    {
        Engine.RegisterResource(path, new Texture2D { name = Path.GetFileName(path) });
    }

    public static GameObject Screen()
    {
        GameObject go = Build.Object("CollectionScreen", null);
        Build.Make<CollectionScreenController>(go, "m_collectionButtonPrefab", ItemButton("CollectionItem"),
            "m_collectionSlotPrefab", Slot("CollectionSet"), "m_collectionButtonLargePrefab", ItemButton("CharacterItem"),
            "m_collectionSlotLargePrefab", Slot("CharacterSet"), "m_emojiSavedPrefab", EmojiSaved(), "m_collectionScreenOrder", Order,
            "m_delayBeforeBarAnim", 0.5f, "m_delayAfterBarAnim", 1f);
        return go;
    }

    public static List<PopupConfig> Popups()
    {
        AnimatorPopup unlock = BasePrefabs.Popup(typeof(CollectionUnlockPopup), "CollectionUnlockPopup", null);
        return new List<PopupConfig> { new PopupConfig { key = "CollectionUnlockPopup", popupPrefab = unlock.gameObject } };
    }

    // An emoji that pops out of a button and flies to its HUD icon, with its count and art.
    public static GameObject EmojiSaved()
    {
        GameObject go = Build.Object("EmojiSaved", null);
        Build.Make<EmojiSaved>(go, "m_emojiSavedSprite", Sprite(go.transform),
            "m_trailEffectPrefab", Build.Object("EmojiTrail", null, typeof(ParticleSystem)));
        return go;
    }

    // A set's page: its name, the grid of its emojis, and the label of a set still to come.
    private static CollectionSlots Slot(string name)
    {
        GameObject go = Build.Object(name, null);
        var slot = Build.Make<CollectionSlots>(go);
        slot.ComingSoonLabel.text = "Coming soon";
        return slot;
    }

    // An emoji of a set: grey until rescued, with the number still to rescue.
    private static CollectionItemButton ItemButton(string name)
    {
        GameObject go = Build.Object(name, null);
        GameObject placement = Build.Object("EmojiPlacement", go.transform);
        GameObject progress = Build.Object("Progress", go.transform);
        return Build.Make<CollectionItemButton>(go, "m_emojiPlacement", placement.transform,
            "m_emojiSpriteObject", Sprite(placement.transform), "m_progressObject", progress,
            "m_progressText", Build.Object("ToRescue", progress.transform, typeof(Text)).GetComponent<Text>(),
            "m_normalColor", Color.white, "m_greyColor", new Color(0.5f, 0.5f, 0.5f));
    }

    private static EmojiSpriteObject Sprite(Transform parent)
    {
        return Build.Object("Emoji", parent, typeof(EmojiSpriteObject)).GetComponent<EmojiSpriteObject>();
    }
}
