// The Base scene: the hub with the title, world map and collection screens, the HUD, the popups and the services.
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.EventSystems;
using static BasePrefabs;

public static class BaseScene
{
    public static void Create()
    {
        var services = new GameObject("Services");
        Build.Make<EmojiServiceLoader>(services);
        Build.Make<LocalNotifications>(services);
        Build.Make<MissionService>(services, "m_MissionDatabase", Missions(), "m_PlayerLevelDatabase", Levels());
        Build.Make<GameConstants>(new GameObject("GameConstants"));
        SaveService save = Build.Make<SaveService>(new GameObject("SaveService"));
        Build.Make<AudioManager>(new GameObject("AudioManager"));
        Camera camera = Build.Make<Camera>(new GameObject("MainCamera") { tag = "MainCamera" });
        Build.Make<EventSystem>(new GameObject("EventSystem"));
        var ftue = new GameObject("FTUEManager");
        var scrim = Build.Make<TargetingScrim>(Child("Scrim", ftue));
        Build.Make<FTUEManager>(ftue, "m_scrim", scrim, "m_FTUEDatabase", ScriptableObject.CreateInstance<FTUEDatabase>());
        var timer = Build.Make<HeartReplenishTimer>(new GameObject("HeartReplenishTimer"));
        var popups = Build.Make<PopupService>(new GameObject("PopupService"), "popupConfigList", Popups(), "dimPopupPrefab", DimPopup);
        var loader = new GameObject("ScreenLoader");
        var screens = Build.Make<ScreenLoader>(loader, "m_loadingAnimation", Popup(typeof(AnimatorPopup), "ScreenLoadingAnimation", loader.transform));
        var hud = new GameObject("Hud");
        Build.Make<BaseHud>(hud, "m_canvasGroup", hud.AddComponent<CanvasGroup>()).homeButton.gameObject.SetActive(false);
        // The lives, coins and gems texts and buttons go on the HUD, which the title screen hides.
        Wire(new GameObject("BaseSceneController").AddComponent<BaseSceneController>(), hud.transform, "m_hud", hud.GetComponent<BaseHud>(),
            "m_screenLoader", screens, "m_popupService", popups, "m_saveService", save, "m_heartReplenishTimer", timer, "m_mainCamera", camera);
    }

    // Two mission cohorts (CONTROL and A, which MissionService reads) with no missions yet.
    private static MissionDatabase Missions()
    {
        var db = ScriptableObject.CreateInstance<MissionDatabase>();
        db.cohorts.Add(new MissionCohort());
        db.cohorts.Add(new MissionCohort { name = "A" });
        return db;
    }

    // One mission needed a level, up to the level cap.
    private static PlayerLevelDatabase Levels()
    {
        var db = ScriptableObject.CreateInstance<PlayerLevelDatabase>();
        while (db.levels.Count < db.levelCap)
        {
            db.AddNewLevel();
        }
        return db;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
