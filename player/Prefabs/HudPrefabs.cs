// The Gameplay scene's HUD prefab and the popups of a round.
using System;
using System.Collections.Generic;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class HudPrefabs
{
    // The GameplayHUD prefab (timer, score, score meter, frenzy and super meters, pause button) that ActualGame instantiates;
    // type: the HUD class (a mode's, GameplayHUDFood by default).
    public static BaseGameplayHUD GameplayHud(Type type = null)
    {
        GameObject countdown = Banner("Countdown", null);
        GameObject timesUp = Banner("TimesUp", "Time's up!");
        GameObject bonusMode = Banner("BonusMode", "Bonus mode!");
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object("GameplayHUD", null);
            var hud = (GameplayHUDCommon)go.AddComponent(type ?? typeof(GameplayHUDFood));
            Build.Set(hud, "m_frenzyMeter", Build.Object("FrenzyMeter", go.transform, typeof(FrenzyMeter)).GetComponent<FrenzyMeter>());
            Build.Set(hud, "m_superImages", Array.ConvertAll(new[] { "Chomp", "ChompFill", "Split", "SplitFill", "Bounce", "BounceFill" }, n => new Sprite { name = n }));
            Build.Set(hud, "m_superEffectReadySuperTypes", new[] { Effect(go, "ChompReady"), Effect(go, "SplitReady"), Effect(go, "BounceReady") });
            Build.Set(hud, "m_countdownPrefab", countdown);
            Build.Set(hud, "m_timesUpPrefab", timesUp);
            Build.Set(hud, "m_bonusModePrefab", bonusMode);
            Build.Fill(hud);
            // The super button's click (Inspector) activates a full super; the HUD clicks it itself when the meter fills.
            Build.Make<ClickCall>(Array.Find(go.GetComponentsInChildren<Button>(true), b => b.name == "SuperButton").gameObject, "target", hud, "method", "HandleSuperChompClick");
            // The emoji count reads 0 until the HUD binds to the round (its first turn) and an emoji is rescued.
            Array.Find(go.GetComponentsInChildren<Text>(true), t => t.name == "EmojiText").text = "0";
            SoundPrefabs.Add(go);
            Score(go, "ScoreText");
            ScoreMeter(go);
            return (BaseGameplayHUD)hud;
        });
    }

    // The popups of a round (pause, quit check, second chance, win/tally, fail, the modes' result), as the Gameplay scene's
    // PopupService lists them.
    public static List<PopupConfig> RoundPopups()
    {
        GameObject win = WinPopup();
        return new List<PopupConfig>
        {
            Config("PausePopup", Popup<PausePopup>("PausePopup", "Paused")),
            Config("AreYouSure", Popup<ConfirmCancelPopup>("AreYouSure", "Are you sure?")),
            Config("SecondChancePopup", Popup<SecondChancePurchasePopUp>("SecondChancePopup", "Second chance?")),
            Config("EmojiWinPopup", win, true),
            Config("EmojiWinLowPopup", win, true),
            Config("GenericFailPopup", Popup<GenericFailPopup>("GenericFailPopup", null)),
            Config("PacWinPopup", PacWinPopup()),
            Config("GemStorePopup", GemStore()),
            Config("PurchaseSuccessfulPopup", Popup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup", "Thank you!")),
        };
    }

    private static GameObject WinPopup()
    {
        EmojiWinPopupItem common = Item("CommonEmoji");
        EmojiWinPopupItem rare = Item("RareEmoji");
        GameObject[] characters = { Character("HiFive"), Character("Gene"), Character("JailBreak") };
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object("EmojiWinPopup", null, typeof(Animator));
            // Its intro's animation event, once the intro has started, shows the round's emojis.
            go.GetComponent<Animator>().AddState("Hidden");
            go.GetComponent<Animator>().AddState("Intro", "isOn").next = "Shown";
            go.GetComponent<Animator>().AddState("Shown").behaviours.Add(StateEvent.Make("ShowEmojis", null, false));
            var popup = go.AddComponent<EmojiWinPopup>();
            Build.Set(popup, "scoreText", Score(go, "TallyScore"));
            Build.Set(popup, "m_facebookButton", Share(go));
            var places = new Transform[6];
            for (int i = 0; i < places.Length; i++)
            {
                places[i] = Build.Object("EmojiPlace" + i, go.transform).transform;
            }
            Build.Set(popup, "m_emojiPlacement", places);
            Build.Set(popup, "m_commonEmojiPrefab", common);
            Build.Set(popup, "m_rareEmojiPrefab", rare);
            Build.Set(popup, "m_hiFiveAnimPrefab", characters[0]);
            Build.Set(popup, "m_geneAnimPrefab", characters[1]);
            Build.Set(popup, "m_jailBreakAnimPrefab", characters[2]);
            Build.Fill(popup);
            Title(go, "Tally");
            return go;
        });
    }

    // The result of a mode's round (TestGame's): a title for each mode, of which it shows its mode's, the score, the bonus
    // score and the share button; its close button is its confirm button.
    private static GameObject PacWinPopup()
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object("PacWinPopup", null, typeof(Animator));
            var popup = go.AddComponent<PacWinPopup>();
            Button confirm = Build.Object("ConfirmButton", go.transform, typeof(Button)).GetComponent<Button>();
            Build.Set(popup, "confirmButton", confirm);
            Build.Set(popup, "m_closeButton", confirm);
            Build.Set(popup, "scoreText", Score(go, "TallyScore"));
            Build.Set(popup, "m_bonusScoreText", Score(go, "BonusScore"));
            Build.Set(popup, "m_facebookButton", Share(go));
            Build.Set(popup, "m_imageDescriptionArray", Array.ConvertAll(new[] { "Rescue", "Championship", "Ghost Attack", "Challenge" }, title =>
            {
                GameObject image = Build.Object(title.Replace(" ", "") + "Title", go.transform, typeof(Image));
                Title(image, title);
                return image.GetComponent<Image>();
            }));
            Build.Fill(popup);
            return go;
        });
    }

    private static FacebookButton Share(GameObject popup)
    {
        // Clicking calls ButtonClicked, as wired in the Inspector.
        GameObject share = Build.Object("FacebookButton", popup.transform, typeof(Button));
        Build.Make<FacebookButton>(share, "m_shareButton", true, "m_buttonScript", share.GetComponent<Button>());
        Build.Make<ClickCall>(share, "target", share.GetComponent<FacebookButton>(), "method", "ButtonClicked");
        return share.GetComponent<FacebookButton>();
    }

    // Opened when a second chance is bought without the gems: six gem packs.
    private static GameObject GemStore()
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Popup<GemStorePopup>("GemStorePopup", "Gem store");
            var packs = new List<PurchasingPopupButton>();
            for (int i = 1; i <= 6; i++)
            {
                packs.Add(Build.Object("GemPack" + i, go.transform, typeof(PurchasingPopupButton)).GetComponent<PurchasingPopupButton>());
                packs[i - 1].button.gameObject.name = "BuyGemPack" + i;
            }
            Build.Set(go.GetComponent<GemStorePopup>(), "items", packs);
            return go;
        });
    }

    private static GameObject Popup<T>(string name, string title) where T : AnimatorPopup
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object(name, null, typeof(Animator), typeof(T));
            if (title != null)
            {
                Title(go, title);
            }
            return go;
        });
    }

    // A fresh win popup each time (made when asked for, gone when closed): ActualGame finds the character it adds
    // under the popup before opening it, which needs the popup active.
    private static PopupConfig Config(string key, GameObject prefab, bool fresh = false)
    {
        return new PopupConfig { key = key, popupPrefab = prefab, cache = !fresh, destroyOnHide = fresh };
    }

    // A prefab shown over the HUD for a moment (countdown, time's up, bonus mode).
    private static GameObject Banner(string name, string title)
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object(name, null, typeof(Animator));
            if (title == null)
            {
                Build.Add<OneShotCountdownTimeText>(go).TextToChange.gameObject.name = name + "Text";
            }
            else
            {
                Title(go, title);
            }
            return go;
        });
    }

    private static EmojiWinPopupItem Item(string name)
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object(name, null);
            Build.Set(go.AddComponent<EmojiWinPopupItem>(), "m_emojiSavedSprite", Build.Object("Emoji", go.transform, typeof(EmojiSpriteObject)).GetComponent<EmojiSpriteObject>());
            Build.Fill(go.GetComponent<EmojiWinPopupItem>());
            return go.GetComponent<EmojiWinPopupItem>();
        });
    }

    private static GameObject Character(string name)
    {
        return Engine.Prefab(() => Build.Object(name, null, typeof(Animator), typeof(EmojiCharacterSpineAnimController)));
    }

    // A count-up score number (UITextInteger on its Text), starting at 0.
    private static UITextInteger Score(GameObject parent, string name)
    {
        GameObject go = Build.Object(name, parent.transform, typeof(Text));
        go.GetComponent<Text>().text = "0";
        var score = go.AddComponent<UITextInteger>();
        Build.Set(score, "text", go.GetComponent<Text>());
        return score;
    }

    private static void ScoreMeter(GameObject hud)
    {
        GameObject go = Build.Object("ScoreMeter", hud.transform);
        var meter = go.AddComponent<PacScoreMeter>();
        meter.imageFillMeter = Build.Object("ScoreFill", go.transform, typeof(UIImagerFillMeter)).GetComponent<UIImagerFillMeter>();
        meter.star1 = Star(go, "Star1");
        meter.star2 = Star(go, "Star2");
        meter.star3 = Star(go, "Star3");
        Build.Fill(meter);
    }

    private static ScoreMeterStar Star(GameObject meter, string name)
    {
        var star = Build.Object(name, meter.transform, typeof(ScoreMeterStar)).GetComponent<ScoreMeterStar>();
        star.activeParameter = "Active";
        return star;
    }

    private static Transform Effect(GameObject hud, string name)
    {
        return Build.Object(name, hud.transform, typeof(ParticleSystem)).transform;
    }

    private static void Title(GameObject parent, string text)
    {
        Build.Object("Title", parent.transform, typeof(Text)).GetComponent<Text>().text = text;
    }
}
