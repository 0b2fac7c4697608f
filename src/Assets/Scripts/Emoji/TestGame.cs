/*
 * Init stores the file name, lets the level configuration override the load path and editor scene,
 * and then passes the popup service and UI camera to the inherited Init. The shooter and HUD
 * prefabs are chosen by the level file's game mode, falling back to the inherited pair when that
 * mode's prefabs are unassigned. A food shooter gets its services, cameras and mode before its
 * Init and Load run. The result popup follows the score until it is confirmed.
 */
using QuameVio.BubbleShooter;
using QuameVio.ServerService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.Emoji
{
    // Plays a level file saved by a level editor (from its folder, as the editor hands it on), shows the result popup of
    // the level's mode, then goes back to that editor.
    public class TestGame : Game
    {
        /// <summary>
        /// The folder inside Resources that level files load from; Init can replace it from the
        /// level configuration.
        /// </summary>
        [SerializeField]
        private string m_resourcesLoadPath = "PlaceholderLevelData/";
        [SerializeField]
        private string m_levelEditorScene = "LevelEditor";

        [SerializeField, Header("Game mode prefabs")]
        private BubbleShooter.BubbleShooter m_challengeModeBubbleShooter;
        [SerializeField]
        private BaseGameplayHUD m_challengeModeHudPrefab;
        [SerializeField]
        private BubbleShooter.BubbleShooter m_championshipBubbleShooter;
        [SerializeField]
        private BaseGameplayHUD m_championshipHudPrefab;
        [SerializeField]
        private BubbleShooter.BubbleShooter m_ghostAttackBubbleShooter;
        [SerializeField]
        private BaseGameplayHUD m_ghostAttackHudPrefab;

        private string m_levelFileName;
        private GameType m_gameMode;
        private Camera m_gameCamera;
        private BaseGameplayHUD m_hudPrefab;

        public void Init(string levelFileName, PopupService popupService, Camera uiCamera, Camera gameCamera)
        {
            m_levelFileName = levelFileName;
            // Keys stored with SetLevelConfiguration before the scene loaded override these
            // inspector values; a missing key or a non-string value keeps them.
            m_resourcesLoadPath = BaseGameInitializer.GetLevelConfiguration<string>("resourcesLoadPath", m_resourcesLoadPath);
            m_levelEditorScene = BaseGameInitializer.GetLevelConfiguration<string>("levelEditorScene", m_levelEditorScene);
            m_gameCamera = gameCamera;
            Init(popupService, uiCamera);
        }

        protected override BubbleShooter.BubbleShooter InitializeBubbleShooter()
        {
            PacPopLevelData levelData = LocalLevelLoader.LoadFromResources<PacPopLevelData>(m_levelFileName, m_resourcesLoadPath);
            // As in ActualGame: the level's tilesets and colours, by the active character's colour.
            Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().SetupNewLevel(CharacterEnumHelpers.GetCharacterColor(SaveService.Instance.playerData.activeCharacter));
            GameType gameMode = Extensions.ToEnum<GameType>(levelData.GameMode);
            m_gameMode = gameMode;
            // Starting from the inherited prefabs means a game mode with no case below uses them.
            BubbleShooter.BubbleShooter shooterPrefab = bubbleShooterPrefab;
            m_hudPrefab = hudPrefab;
            switch (gameMode)
            {
                case GameType.Challenge_Mode:
                    shooterPrefab = m_challengeModeBubbleShooter;
                    m_hudPrefab = m_challengeModeHudPrefab;
                    break;
                case GameType.Championship:
                    shooterPrefab = m_championshipBubbleShooter;
                    m_hudPrefab = m_championshipHudPrefab;
                    break;
                case GameType.Ghost_Attack:
                    shooterPrefab = m_ghostAttackBubbleShooter;
                    m_hudPrefab = m_ghostAttackHudPrefab;
                    break;
            }
            // If either prefab for the mode is unassigned, both fall back together, so the shooter
            // and HUD always stay a matching pair.
            if (shooterPrefab == null || m_hudPrefab == null)
            {
                Debug.LogError("No bubble shooter for game mode " + gameMode + ", testing with the default one.");
                shooterPrefab = bubbleShooterPrefab;
                m_hudPrefab = hudPrefab;
            }
            // The field is assigned as well as returned, so the setup below and InitializeHUD can
            // use the shooter.
            bubbleShooter = Instantiate(shooterPrefab);
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            // The food shooter gets its save service, cameras, owning game and mode before its
            // Init and Load below run.
            if (foodShooter != null)
            {
                foodShooter.SaveService = SaveService.Instance;
                foodShooter.GameCamera = m_gameCamera;
                foodShooter.UICamera = uiCamera;
                foodShooter.m_game = this;
                foodShooter.CurGameMode = gameMode;
            }
            bubbleShooter.IsLevelEditorGame = true;
            bubbleShooter.Init();
            bubbleShooter.Load(levelData);
            if (foodShooter != null)
            {
                // As in ActualGame: the active character's super charges at the usual rate.
                CharacterEnum character = SaveService.Instance.playerData.activeCharacter;
                // Only GENE and JAILBREAK get their own super (BounceChomp and SplitChomp); every
                // other character gets SuperChomp, all at a rate of 0.33.
                foodShooter.SetSuperFillRate(character == CharacterEnum.GENE ? SuperType.BounceChomp
                    : character == CharacterEnum.JAILBREAK ? SuperType.SplitChomp : SuperType.SuperChomp, 0.33f);
            }
            // A test level is short: its bubbles are in view from the start rather than scrolled in, so they take their place now.
            foreach (IBubble bubble in bubbleShooter.board.cells)
            {
                PlaceHolderBubble placeHolder = bubble as PlaceHolderBubble;
                if (placeHolder != null)
                {
                    placeHolder.HandleOnScreenEnter();
                }
            }
            return bubbleShooter;
        }

        protected override BaseGameplayHUD InitializeHUD()
        {
            // This uses the HUD prefab chosen in InitializeBubbleShooter, so that method must run
            // first; otherwise m_hudPrefab is still null. BaseGame.Init calls them in that order.
            BaseGameplayHUD hud = Instantiate(m_hudPrefab);
            hud.Init(uiCamera, bubbleShooter);
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
                // The as-cast leaves HudInstance null when the mode's HUD is not a
                // GameplayHUDCommon.
                foodShooter.HudInstance = hud as GameplayHUDCommon;
            }
            return hud;
        }

        // As a real round: the HUD starts its timer, and the shooter goes on without a mode intro popup.
        protected override void StartGame()
        {
            gameplayHud.StartGame();
            base.StartGame();
        }

        protected override void Bind()
        {
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
                // The shooter's own IntroPopupClosed handles the request, so the request is
                // answered at once without any popup opening.
                foodShooter.PacManShowIntroPopupEvent += foodShooter.IntroPopupClosed;
            }
            base.Bind();
        }

        protected override void Unbind()
        {
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
                foodShooter.PacManShowIntroPopupEvent -= foodShooter.IntroPopupClosed;
            }
            base.Unbind();
        }

        protected override void Win()
        {
            Debug.Log("Test level " + m_levelFileName + " won with " + bubbleShooter.score);
            // Win and Lose differ only in their log line; both open the same result popup.
            OpenResultPopup();
        }

        protected override void Lose()
        {
            Debug.Log("Test level " + m_levelFileName + " lost with " + bubbleShooter.score);
            OpenResultPopup();
        }

        protected override void Pause()
        {
            // The HUD's pause button toggles: a paused shooter resumes and a running one pauses.
            if (bubbleShooter.paused)
            {
                bubbleShooter.Resume();
            }
            else
            {
                bubbleShooter.Pause();
            }
        }

        // The round's end as a player sees it: the popup with its mode's title and the score, which follows points still
        // coming in (as ActualGame's win popup does).
        private void OpenResultPopup()
        {
            PacWinPopup popup = popupService.GetPopup<PacWinPopup>("PacWinPopup");
            popup.CurGameMode = m_gameMode;
            // The score is set once now and again on each later change, so points that arrive
            // after game over still reach the popup.
            HandleScoreChanged(bubbleShooter.score);
            popup.starCount = bubbleShooter.stars;
            popup.ConfirmEvent += ReturnToEditor;
            // This stays subscribed until ReturnToEditor removes it along with the confirm
            // handler.
            bubbleShooter.ScoreChangedEvent += HandleScoreChanged;
            popupService.OpenPopup(popup);
        }

        private void HandleScoreChanged(int score)
        {
            // The popup is fetched by name on each call rather than held, and the new score goes
            // to both SetupScoreForPopup and the score field.
            PacWinPopup popup = popupService.GetPopup<PacWinPopup>("PacWinPopup");
            popup.SetupScoreForPopup(0, score);
            popup.score = score;
        }

        private void ReturnToEditor()
        {
            PacWinPopup popup = popupService.GetPopup<PacWinPopup>("PacWinPopup");
            // Both handlers are removed before leaving, so a later use of the same popup from the
            // service does not call back into this game.
            popup.ConfirmEvent -= ReturnToEditor;
            bubbleShooter.ScoreChangedEvent -= HandleScoreChanged;
            popupService.ClosePopup(popup);
            // This loads the editor scene directly, not through BaseGameInitializer.PlayLevel and
            // its loading screen.
            SceneManager.LoadScene(m_levelEditorScene);
        }
    }
}
