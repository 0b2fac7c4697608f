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
        MissionPrefabs.Service(services);
        Build.Make<GameConstants>(new GameObject("GameConstants"));
        SocialPrefabs.Services();
        SaveService save = Build.Make<SaveService>(new GameObject("SaveService"));
        SoundPrefabs.Manager();
        Camera camera = Build.Make<Camera>(new GameObject("MainCamera") { tag = "MainCamera" });
        Build.Make<EventSystem>(new GameObject("EventSystem"));
        FtuePrefabs.Manager();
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
}
