// The Base scene's prefabs: the screens and the loading screen that the game loads by path, and the popups of its PopupService.
using System;
using System.Collections.Generic;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class BasePrefabs
{
    private static List<PopupConfig> s_popups;

    public static GameObject DimPopup { get; private set; }

    public static void Register()
    {
        Engine.RegisterResource("Screens/TitleScreen", Engine.Prefab(() => FtuePrefabs.Title(SocialPrefabs.Title(Build.Object("TitleScreen", null, typeof(TitleController))))));
        Engine.RegisterResource("Screens/World1Screen", Engine.Prefab(WorldScreen));
        Engine.RegisterResource("Screens/CollectionScreen", Engine.Prefab(CollectionPrefabs.Screen));
        StorePrefabs.Register();
        CollectionPrefabs.Register();
        Engine.RegisterResource("Loading/LoadingScreen", Engine.Prefab(LoadingScreen));
        DimPopup = Engine.Prefab(() => Popup(typeof(AnimatorPopup), "DimPopup", null).gameObject);
        SoundPrefabs.Register();
        s_popups = null;
    }

    // The Base popups, then the round's, made once a run: PopupService keeps its popups in static tables across scenes,
    // so each scene's PopupService must know every key (the round's are made only when the round asks for them).
    public static List<PopupConfig> Popups()
    {
        if (s_popups == null)
        {
            s_popups = Engine.Prefab(BasePopups);
            foreach (PopupConfig round in Engine.Prefab(HudPrefabs.RoundPopups))
            {
                if (!s_popups.Exists(c => c.key == round.key))
                {
                    s_popups.Add(new PopupConfig { key = round.key, popupPrefab = round.popupPrefab, destroyOnHide = round.destroyOnHide, cache = false });
                }
            }
            s_popups.ForEach(c => SoundPrefabs.Add(c.popupPrefab));
        }
        return s_popups;
    }

    private static List<PopupConfig> BasePopups()
    {
        AnimatorPopup age = Popup(typeof(AgeGatePopup), "AgeGatePopup", null, "How old are you?");
        for (int digit = 0; digit <= 9; digit++)
        {
            Build.Make<ClickCall>(Build.Object("Key" + digit, age.transform, typeof(Button)), "target", age, "method", "NumKeyPressed", "argument", digit);
        }
        var popups = new List<PopupConfig> { new PopupConfig { key = "AgeGatePopup", popupPrefab = age.gameObject } };
        foreach (var (type, title) in new[] { (typeof(BuyLivesPopup), "More lives"), (typeof(AppExitPopup), "Quit the game?") })
        {
            popups.Add(new PopupConfig { key = type.Name, popupPrefab = Popup(type, type.Name, null, title).gameObject });
        }
        popups.AddRange(SocialPrefabs.Popups());
        popups.AddRange(StorePrefabs.Popups());
        popups.AddRange(CollectionPrefabs.Popups());
        return popups;
    }

    private static GameObject WorldScreen()
    {
        GameObject screen = Build.Object("World1Screen", null, typeof(Camera));
        Build.Make<WorldScreenController>(screen, "m_missionHUD", MissionPrefabs.Hud(screen.transform), "m_emojiSavedPrefab", CollectionPrefabs.EmojiSaved());
        return screen;
    }

    private static GameObject LoadingScreen()
    {
        GameObject root = Build.Object("LoadingScreen", null);
        Build.Make<LoadingScreenLoader>(root, "popup", Popup(typeof(AnimatorPopup), "LoadingPopup", root.transform));
        return root;
    }

    // A popup: its component (with an Animator, which AnimatorPopup plays) on a new object, fields filled; its art's title as a Text.
    public static AnimatorPopup Popup(Type type, string name, Transform parent, string title = null)
    {
        GameObject go = Build.Object(name, parent, typeof(Animator), type);
        if (title != null)
        {
            Build.Object("Title", go.transform, typeof(Text)).GetComponent<Text>().text = title;
        }
        return (AnimatorPopup)go.GetComponent(type);
    }

    // The same for a component whose blank engine objects go under owner.
    public static T Wire<T>(T c, Transform owner, params object[] fields) where T : Component
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            Build.Set(c, (string)fields[i], fields[i + 1]);
        }
        Build.Fill(c, owner);
        return c;
    }
}
