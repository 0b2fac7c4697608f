/*
 * Builds the scene's game from level configuration. A normal level reads five pregame booster
 * flags and the level index, instantiates the game prefab and hands it the scene's services,
 * cameras, dim object and camera shake. A test run instead instantiates the test prefab with a
 * level file path. Both paths finish by letting the background setup pick the level's background
 * and start its music.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class GameInitializer : BaseGameInitializer
    {
        [SerializeField]
        private ActualGame gamePrefab;
        [SerializeField]
        private TestGame testPrefab;
        [SerializeField]
        private PopupService popupService;
        [SerializeField]
        private SaveService saveService;
        [SerializeField]
        private Camera uiCamera;
        [SerializeField]
        private BackgroundMusicSetup bgmSetup;
        [SerializeField]
        private Camera gameCamera;
        [SerializeField]
        private GameObject m_bkgDim;
        [SerializeField]
        CameraShake m_cameraShakeScript;
        [SerializeField]
        MoveElementAtSceneStart m_MoveElementAtSceneStartScript;
        /// <summary>
        /// Configuration keys; each booster flag defaults to off when absent, and worldIdKey is
        /// also read by Game when returning to the world map.
        /// </summary>
        public const string rainbowBoosterKey = "rainboxBoosterActive";
        public const string superBoosterKey = "superBoosterActive";
        public const string obstacleBoosterKey = "obstacleBoosterActive";
        public const string plusTenBoosterKey = "plusTenBoosterActive";
        public const string scoreBoosterKey = "scoreBoosterActive";
        public const string isChallengeModeLevelKey = "isChallengeModeLevel";
        public const string worldIdKey = "worldId";

        protected override void InitializeGame()
        {
            bool superBoosterActive = GetLevelConfiguration<bool>(superBoosterKey, false);
            bool rainbowBoosterActive = GetLevelConfiguration<bool>(rainbowBoosterKey, false);
            bool obstacleBoosterActive = GetLevelConfiguration<bool>(obstacleBoosterKey, false);
            bool plusTenBoosterActive = GetLevelConfiguration<bool>(plusTenBoosterKey, false);
            bool scoreBoosterActive = GetLevelConfiguration<bool>(scoreBoosterKey, false);

            ActualGame game = Instantiate<ActualGame>(gamePrefab);
            game.moveElementAtSceneStartScript = m_MoveElementAtSceneStartScript;
            // Level index defaults to 0 when the configuration has none.
            int level = GetLevelConfiguration<int>(levelIndexKey, 0);
            game.SetPregameBoosters(superBoosterActive, rainbowBoosterActive, obstacleBoosterActive, plusTenBoosterActive, scoreBoosterActive);
            game.Init (level, saveService, popupService, uiCamera, gameCamera, false, bgmSetup,m_bkgDim, m_cameraShakeScript);
            // Runs after the game's Init, so the background and music are set up only once the
            // game exists.
            bgmSetup.SetupLevel();
        }

        protected override void InitalizeTestGame()
        {
            TestGame game = Instantiate<TestGame>(testPrefab);
            // Path is null when no level file name was configured.
            string path = GetLevelConfiguration<string>(levelFileNameKey, null);
            game.Init(path, popupService, uiCamera, gameCamera);
            bgmSetup.SetupLevel();
        }
    }
}
