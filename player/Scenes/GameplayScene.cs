// The Gameplay scene: the round. GameInitializer starts ActualGame from the level configuration, with the scene's cameras,
// popups, music and FTUE. Opened directly (as a designer opens it), it also brings the services and profile the Base scene keeps.
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using QuameVio.ServerService;
using UnityEngine;
using UnityEngine.EventSystems;
using static ShooterPrefabs;

public static class GameplayScene
{
    public static void Create()
    {
        Services();
        // The round's end reports the score to the leaderboard, through the player data server.
        Build.Make<BaseLeaderboardService>(new GameObject("LeaderboardService"));
        Build.Make<EmojiDynamoDB>(new GameObject("EmojiDynamoDB"));
        // Dropping bubbles fall through the board, the queue and each other, and bounce off the walls.
        foreach (int layer in new[] { BubblePrefabs.BubbleLayer, QueueLayer, DropLayer })
        {
            Physics2D.IgnoreLayerCollision(DropLayer, layer);
        }
        Camera gameCamera = Build.Make<Camera>(new GameObject("GameCamera") { tag = "MainCamera" }, "orthographicSize", 10f);
        gameCamera.transform.position = new Vector3(0f, 0f, -10f);
        Camera uiCamera = Build.Make<Camera>(new GameObject("UICamera"));
        Build.Make<EventSystem>(new GameObject("EventSystem"));
        // PopupService keeps the popups it made in tables shared by every scene, so it lists the Base keys too.
        var popups = Build.Make<PopupService>(new GameObject("PopupService"), "popupConfigList", BasePrefabs.Popups(), "dimPopupPrefab", BasePrefabs.DimPopup);
        BubbleDatabase bubbles = BubblePrefabs.Database();
        FoodBubbleShooter shooter = FoodShooter(bubbles);
        BaseGameplayHUD hud = HudPrefabs.GameplayHud();
        FtuePrefabs.ForceLevel(FtuePrefabs.Manager().gameObject, bubbles);
        ActualGame game = Game<ActualGame>(shooter, hud);
        TestGame test = Game<TestGame>(shooter, hud);
        ModePrefabs.Add(bubbles, game, test);
        Build.Make<GameInitializer>(new GameObject("GameInitializer"), "gamePrefab", game, "testPrefab", test,
            "popupService", popups, "saveService", SaveService.Instance, "uiCamera", uiCamera, "gameCamera", gameCamera,
            "bgmSetup", Build.Make<BackgroundMusicSetup>(new GameObject("Background")), "m_cameraShakeScript", gameCamera.gameObject.AddComponent<CameraShake>());
    }

    // The services and profile as the Base scene has them, for a scene opened directly (the level editor's too).
    public static void Services()
    {
        if (!Utils.MBSingleton<BaseServiceLoader>.Exists)
        {
            var services = new GameObject("Services");
            Build.Make<LocalNotifications>(Build.Make<EmojiServiceLoader>(services).gameObject);
            MissionPrefabs.Service(services);
        }
    }
}
