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

        private string m_levelFileName;
        private Camera m_gameCamera;

        public void Init(string levelFileName, PopupService popupService, Camera uiCamera, Camera gameCamera)
        {
            m_levelFileName = levelFileName;
            m_gameCamera = gameCamera;
            Init(popupService, uiCamera);
        }

        protected override BubbleShooter.BubbleShooter InitializeBubbleShooter()
        {
            PacPopLevelData levelData = LocalLevelLoader.LoadFromResources<PacPopLevelData>(m_levelFileName, m_resourcesLoadPath);
            bubbleShooter = Instantiate(bubbleShooterPrefab);
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
                foodShooter.SaveService = SaveService.Instance;
                foodShooter.GameCamera = m_gameCamera;
                foodShooter.UICamera = uiCamera;
                foodShooter.m_game = this;
                foodShooter.CurGameMode = Extensions.ToEnum<GameType>(levelData.GameMode);
            }
            bubbleShooter.IsLevelEditorGame = true;
            bubbleShooter.Init();
            bubbleShooter.Load(levelData);
            return bubbleShooter;
        }

        protected override BaseGameplayHUD InitializeHUD()
        {
            BaseGameplayHUD hud = base.InitializeHUD();
            FoodBubbleShooter foodShooter = bubbleShooter as FoodBubbleShooter;
            if (foodShooter != null)
            {
                foodShooter.HudInstance = hud as GameplayHUDCommon;
            }
            return hud;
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
