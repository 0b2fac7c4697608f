using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.Emoji
{
    // Plays a level file saved by the level editor, then goes back to the editor.
    public class TestGame : Game
    {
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
        private Camera m_gameCamera;
        private BaseGameplayHUD m_hudPrefab;

        public void Init(string levelFileName, PopupService popupService, Camera uiCamera, Camera gameCamera)
        {
            m_levelFileName = levelFileName;
            m_gameCamera = gameCamera;
            Init(popupService, uiCamera);
        }

        protected override BubbleShooter.BubbleShooter InitializeBubbleShooter()
        {
            PacPopLevelData levelData = LocalLevelLoader.LoadFromResources<PacPopLevelData>(m_levelFileName, m_resourcesLoadPath);
            GameType gameMode = Extensions.ToEnum<GameType>(levelData.GameMode);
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
            if (shooterPrefab == null || m_hudPrefab == null)
            {
                Debug.LogError("No bubble shooter for game mode " + gameMode + ", testing with the default one.");
                shooterPrefab = bubbleShooterPrefab;
                m_hudPrefab = hudPrefab;
            }
            bubbleShooter = Instantiate(shooterPrefab);
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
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
            BaseGameplayHUD hud = Instantiate(m_hudPrefab);
            hud.Init(uiCamera, bubbleShooter);
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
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
            StartCoroutine(ReturnToEditor());
        }

        protected override void Lose()
        {
            Debug.Log("Test level " + m_levelFileName + " lost with " + bubbleShooter.score);
            StartCoroutine(ReturnToEditor());
        }

        protected override void Pause()
        {
            if (bubbleShooter.paused)
            {
                bubbleShooter.Resume();
            }
            else
            {
                bubbleShooter.Pause();
            }
        }

        private IEnumerator ReturnToEditor()
        {
            yield return new WaitForSeconds(2f);
            SceneManager.LoadScene(m_levelEditorScene);
        }
    }
}
