/*
 * Abstract game layer for the bubble shooter that keeps the popup service and UI camera, builds
 * the HUD from a prefab bound to that camera and the shooter, starts the shooter and switches the
 * HUD on when play begins, and loads the world screen for the configured world when leaving.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public abstract class Game : BaseGame
    {
        [Header("Base Prefabs")]
        [Space(5)]
        [SerializeField]
        protected BubbleShooter.BubbleShooter bubbleShooterPrefab;

        [SerializeField]
        protected BaseGameplayHUD hudPrefab;

        protected PopupService popupService;

        protected Camera uiCamera;

        public virtual void Init(PopupService popupService, Camera uiCamera)
        {
            this.popupService = popupService;
            this.uiCamera = uiCamera;
            base.Init();
        }

        protected override BaseGameplayHUD InitializeHUD()
        {
            BaseGameplayHUD hud = Instantiate<BaseGameplayHUD>(hudPrefab);
            hud.Init(uiCamera, bubbleShooter);
            return hud;
        }

        protected override void StartGame()
        {
            bubbleShooter.StartGame();
            gameplayHud.isOn = true;
        }

        protected override void GoToWorldMap()
        {
            // Falls back to world 0 when the level configuration holds no world id.
            int worldId = BaseGameInitializer.GetLevelConfiguration<int>(GameInitializer.worldIdKey, 0);
            BaseSceneController.LoadWorldScreen(worldId);
        }
    }
}
