/*
 * Runs one level of the emoji bubble-shooter game on top of the generic Game base class. Init
 * stores services and cameras, then hands off to the base, which uses the overridden
 * InitializeBubbleShooter and InitializeHUD to build the board, shooter and HUD for the level's
 * game mode. Bind and Unbind attach and detach the same set of event handlers. After that, play is
 * driven by callbacks: the win and lose paths save results and open the win popup, and pause,
 * second-chance, gem store, buy-lives and are-you-sure popups each subscribe their handlers when
 * opened and unsubscribe them on close. Player state such as hearts, gems and high score lives in
 * the shared SaveService and is saved after each change.
 */
using UnityEngine;
using System.Collections;
using System;
using Facebook.Unity;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio;
using QuameVio.ServerService;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Game controller for one level. Every popup flow below gets its popup by a fixed name from
    /// popupService, so the open and close methods of one flow must use the same name and the same
    /// handler set.
    /// </summary>
    public class ActualGame : Game
    {
        /// <summary>
        /// Prefab that is instantiated only when the level data's GameMode parses to
        /// Challenge_Mode. Any other mode falls back to the base bubbleShooterPrefab.
        /// </summary>
        [SerializeField, Header("Bubble Shooter Prefabs"), Space(5f)]
        protected QuameVio.BubbleShooter.BubbleShooter m_challengeModeBubbleShooter;

        [SerializeField, Header("HUD Prefabs"), Space(5f)]
        protected BaseGameplayHUD m_challengeModeHudPrefab;

        [SerializeField]
        protected AudioClip m_levelWinClip;

		public MoveElementAtSceneStart moveElementAtSceneStartScript;

        /// <summary>
        /// Cached result of casting bubbleShooter to FoodBubbleShooter, filled on first use by
        /// pacManBubbleShooter.
        /// </summary>
        protected FoodBubbleShooter m_bubbleShooterAsFood;

        /// <summary>
        /// Pre-game booster flags, set by SetPregameBoosters. Init reads them to add boosters to
        /// the shooter, InitializeBubbleShooter sends them to LevelStats, and Reset clears four of
        /// them.
        /// </summary>
        protected bool m_superPelletActive;
        protected bool m_rainbowPelletActive;
        protected bool m_obstacleSwapActive;
        protected bool m_plusTenActive;
        protected bool m_scoreBooster;
		protected bool m_doubleBoxBooster;
        protected bool m_didTakeLife;
        protected bool m_isPaused;

        /// <summary>
        /// Analytics timers advanced in Update while the game is not paused. Both are in seconds
        /// because they add Time.deltaTime.
        /// </summary>
        protected float m_gamePlayTimer;
        protected float m_starOneTimer;

        protected SaveService saveService;

	    private bool m_starterPacIsWin = true;

        #region Propeties
		/// <summary>
		/// Returns bubbleShooter as a FoodBubbleShooter. The cast runs only while the cache is
		/// null, so if bubbleShooter is not a FoodBubbleShooter this returns null and the cast is
		/// tried again on the next access.
		/// </summary>
		public FoodBubbleShooter pacManBubbleShooter
		{
			get
			{
				if (m_bubbleShooterAsFood == null)
				{
					m_bubbleShooterAsFood = bubbleShooter as FoodBubbleShooter;
				}
				
				return m_bubbleShooterAsFood;
			}
		}

        public BackgroundMusicSetup bgmSetup { get; private set; }
        public GameType CurGameMode { get; protected set; }
        public Camera GameCamera { get; protected set; }
        public Camera UICamera { get; protected set; }
        public bool IsPaused
	    {
	        get { return m_isPaused; }
	    }

        public int levelIndex { get; private set; }

        /// <summary>
        /// Number of second-chance extensions bought this level. Incremented per purchase and
        /// cleared by Reset.
        /// </summary>
        protected int m_secondChanceBubblesPurchased;

        #endregion
	    /// <summary>
	    /// Frame number of the last handled purchase click. It starts at -1, which Time.frameCount
	    /// never equals, so the first click is always processed.
	    /// </summary>
	    protected int m_purchaseFrame = -1;

        #region Initialize Methods

        /// <summary>
        /// Caller must pass every argument, because the fields set here are read later by
        /// InitializeBubbleShooter, InitializeHUD and the camera-shake handler.
        /// </summary>
        public virtual void Init(int levelIndex, SaveService saveService, PopupService popupService, Camera uiCamera, Camera gameCamera, bool hasTutorial, BackgroundMusicSetup bgmSetup, GameObject dimObj, CameraShake camShake)
		{
            this.levelIndex = levelIndex;

            this.saveService = saveService;
            this.bgmSetup = bgmSetup;

            GameCamera = gameCamera;
			UICamera = uiCamera;
			CamShake = camShake;

            // The fields above are assigned before base.Init, so the overridden creation methods
            // can read saveService, GameCamera and levelIndex if the base calls them from here.
            base.Init(popupService, uiCamera);

            // CurGameMode is assigned only in InitializeBubbleShooter in this class, so this
            // switch relies on that having run inside base.Init. Only the four listed modes
            // receive pre-game boosters.
            switch (CurGameMode)
            {
                case GameType.Rescue:
                case GameType.Championship:
                case GameType.Ghost_Attack:
				case GameType.Challenge_Mode:

                    if (m_superPelletActive)
                    {
                        pacManBubbleShooter.AddPreGameBooster(BoosterType.EditorBoosterTypesPreGame.SuperPellet);
                    }
                    if (m_rainbowPelletActive)
                    {
                        pacManBubbleShooter.AddPreGameBooster(BoosterType.EditorBoosterTypesPreGame.RainbowPellet);
                    }
                    if (m_obstacleSwapActive)
                    {
                        pacManBubbleShooter.AddPreGameBooster(BoosterType.EditorBoosterTypesPreGame.ObstacleSwap);
                    }
                    if (m_plusTenActive)
                    {
                        pacManBubbleShooter.AddPreGameBooster(BoosterType.EditorBoosterTypesPreGame.PlusTenBubbles);
                    }
                    break;
            }

			// The scene-start mover is optional. When it is present, it is pointed at the shooter
			// that was just created.
			if(moveElementAtSceneStartScript != null)
			{
				moveElementAtSceneStartScript.shooter = pacManBubbleShooter;
			}

		    // Gives the shooter a back reference to this game and hands the dim background object
		    // to the shooter's HUD. This needs HudInstance, which InitializeHUD sets.
		    pacManBubbleShooter.m_game             = this;
	        pacManBubbleShooter.HudInstance.SetDimBkg(dimObj);
        }

		/// <summary>
		/// Spends one heart to start the level, saves it, starts the HUD and base game, then
		/// refreshes missions and schedules the refill notification.
		/// </summary>
		protected override void StartGame()
		{
		    Sony.Analytics.CurrencyEvent(CurrencyTypeEnum.HEARTS, Sony.CurrencyEffectorEnum.SPEND_HEART);
            //If the hearts were full when this game started, reset the fill timer
            if (saveService.playerData.hearts >= saveService.playerData.heartsRefillLimit)
            {
                saveService.playerData.ResetTimer();
            }

            // The heart is taken only after the timer check above, so the full-hearts comparison
            // uses the count from before this game.
            saveService.playerData.hearts--;

            // Saved right away so the spent heart persists even if the level is left early.
            saveService.Save();

            gameplayHud.StartGame();

			base.StartGame();

			MissionService.instance.PullDownMissions();

            //Set heart refilled notification time
		    if (saveService.playerData.hearts < saveService.playerData.heartsRefillLimit)
		    {
                DateTimeOffset StartTime = DateTimeOffset.Now;
		        // Hour count passed to the notification equals the missing hearts. For example, a
		        // limit of 5 with 3 hearts left after the decrement gives 2.
		        int NumHours = (saveService.playerData.heartsRefillLimit - saveService.playerData.hearts);
                LocalNotifications.SetHeartsRefilledTimer(StartTime, NumHours);
		    }
		}

	    /// <summary>
	    /// Swaps in a new shooter and binds events to it. Unbind is not called here, so the
	    /// handlers on the previous shooter stay attached.
	    /// </summary>
	    public void UpdateBubbleShooter(QuameVio.BubbleShooter.BubbleShooter newBubbleShooter)
        {
            bubbleShooter = newBubbleShooter;
            Bind();
        }

        /// <summary>
        /// Subscribes the intro-popup, Android back-button and camera-shake handlers before the
        /// base class binds its own.
        /// </summary>
        protected override void Bind()
        {
			// On level 0 the intro event is wired straight to the shooter's own close handler, and
			// pausing is blocked for 4.5 seconds.
			if (levelIndex == 0)
			{
				pacManBubbleShooter.PacManShowIntroPopupEvent += pacManBubbleShooter.IntroPopupClosed;

				StartCoroutine(EnablePauseAfterAFew(4.5f));
			}
			else
			{
				// On other levels OpenModeIntroPopup closes the intro and allows pausing almost at
				// once.
				pacManBubbleShooter.PacManShowIntroPopupEvent += OpenModeIntroPopup;
			}

            // The back-button service is reached through the service loader singleton, so the
            // handler is only attached when that loader exists.
            if (Utils.MBSingleton<BaseServiceLoader>.Exists)
                Utils.MBSingleton<BaseServiceLoader>.Get.GetService<AndroidBackButtonService>().AndroidBackButtonPressedEvent += HandleAndroidBackButton;

            pacManBubbleShooter.RequestCameraShakeEvent += HandleRequestCameraShakeEvent;

			base.Bind();
        }

        /// <summary>
        /// Waits the given number of seconds and then allows pausing. Until it finishes, Pause and
        /// the back button cannot open the pause popup.
        /// </summary>
        private IEnumerator EnablePauseAfterAFew(float timer)
        {
            yield return new WaitForSeconds(timer);

            CanPause = true;
        }

		/// <summary>
		/// Mirror of Bind. It chooses which intro handler to remove by the same levelIndex test, so
		/// the handler that Bind added is the one removed.
		/// </summary>
		protected override void Unbind()
		{
			AudioManager.instance.InstenseActive = false;

			if (levelIndex == 0)
			{
				pacManBubbleShooter.PacManShowIntroPopupEvent -= pacManBubbleShooter.IntroPopupClosed;
			}
			else
			{
				pacManBubbleShooter.PacManShowIntroPopupEvent -= OpenModeIntroPopup;
			}

			if (Utils.MBSingleton<BaseServiceLoader>.Exists)
				Utils.MBSingleton<BaseServiceLoader>.Get.GetService<AndroidBackButtonService>().AndroidBackButtonPressedEvent -= HandleAndroidBackButton;

            pacManBubbleShooter.RequestCameraShakeEvent -= HandleRequestCameraShakeEvent;

            base.Unbind();
		}

		/// <summary>
		/// b1 is super pellet, b2 rainbow pellet, b3 double box, b4 plus ten, b5 score booster.
		/// m_obstacleSwapActive is not touched here and keeps its previous value.
		/// </summary>
		public void SetPregameBoosters(bool b1, bool b2, bool b3, bool b4, bool b5)
		{
			m_superPelletActive = b1;
            m_rainbowPelletActive = b2;
			
			m_doubleBoxBooster = b3;			
			// The double-box flag is also written to the static field on EmojiBlitzService, so
			// that service sees it without holding a reference to this game.
			EmojiBlitzService.doubleBoxBooster = b3;

            m_plusTenActive = b4;
            m_scoreBooster = b5;
        }

		/// <summary>
		/// Reparents the given text object under the popup attach point, resets its local scale and
		/// position so it sits at that point, and plays its "Show" animation trigger. The sound
		/// plays only when a clip is given.
		/// </summary>
		public void ShowPacAttack(GameObject tempPacAttackText, AudioClip pacAttackSFX = null)
		{
			tempPacAttackText.transform.SetParent(popupService.attachPoint);
			tempPacAttackText.transform.localScale = Vector3.one;
			tempPacAttackText.transform.localPosition = Vector3.zero;
			tempPacAttackText.GetComponent<Animator>().SetTrigger("Show");

			if (pacAttackSFX != null)
			{
				AudioManager.instance.PlaySoundEffect (pacAttackSFX);
			}
		}

        /// <summary>
        /// Marks the level as completed in LevelStats and fires the in-app message trigger for a
        /// completed level.
        /// </summary>
        private void ReportAnalyticsForLevelWin()
        {
            LevelStats.FinishTracking(LevelOutcome.COMPLETED);
            Sony.SonyServices.FireInAppMessageTrigger("iam.level.completed", null);
        }

        /// <summary>
        /// Called with the world-map controller after a replay request, and presses the map's level
        /// button.
        /// </summary>
        public void CallbackForReplay(WorldScreenController wsController)
        {
            wsController.OnMapLevelButtonClicked();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds the shooter for the level and returns it. The order matters: mode parsed, prefab
        /// instantiated, LevelIndex set, Init, start chunks generated, Load, then mode and super
        /// fill rate applied.
        /// </summary>
        protected override BubbleShooter.BubbleShooter InitializeBubbleShooter()
        {
            PacPopLevelData levelData = null;

            // The level data always comes from the "level_0" resource under
            // "PlaceholderLevelData/", whatever levelIndex is.
            levelData = LocalLevelLoader.LoadFromResources<PacPopLevelData>("level_0", "PlaceholderLevelData/");
            
            EmojiBlitzService emojiBlitzService = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>();
			LogIt.Tom("player character"+saveService.playerData.activeCharacter+" color "+CharacterEnumHelpers.GetCharacterColor(saveService.playerData.activeCharacter));
            // Prepares the blitz service for a new level using the colour of the player's active
            // character.
            emojiBlitzService.SetupNewLevel(CharacterEnumHelpers.GetCharacterColor(saveService.playerData.activeCharacter));
            
			// CurGameMode is parsed from the level data's GameMode string. InitializeHUD and Init
			// switch on it later.
			CurGameMode = Extensions.ToEnum<GameType>(levelData.GameMode);

            switch (CurGameMode)
            {
				case GameType.Challenge_Mode:
					// The three casts throw if the challenge prefab is not a
					// ChallengeModeBubbleShooter.
					bubbleShooter = Instantiate (m_challengeModeBubbleShooter);
                    ((ChallengeModeBubbleShooter)bubbleShooter).GameCamera = GameCamera;
                    ((ChallengeModeBubbleShooter)bubbleShooter).UICamera = UICamera;
                    ((ChallengeModeBubbleShooter)bubbleShooter).SaveService = saveService;
					break;
                // Any mode other than Challenge_Mode logs an error and uses the base prefab.
                default:
                    Debug.LogError("GameMode is unknown or set to default. This might be a problem. - " + CurGameMode.ToString());
                    bubbleShooter = Instantiate(bubbleShooterPrefab);
                    pacManBubbleShooter.SaveService = saveService;
                    pacManBubbleShooter.GameCamera = GameCamera;
                    break;
            }

            bubbleShooter.LevelIndex = levelIndex;

            bubbleShooter.Init();

            // CreateStartChunks returns a changed copy of the level data, and that result is what
            // gets loaded. Init must run before Load.
            levelData = emojiBlitzService.CreateStartChunks(levelData);

            bubbleShooter.Load(levelData);

            bubbleShooter.IsLevelEditorGame = false;

            pacManBubbleShooter.CurGameMode = CurGameMode;
			
			// GENE fills BounceChomp, JAILBREAK fills SplitChomp, and every other character fills
			// SuperChomp. All three use a fill rate of 0.33.
			switch(saveService.playerData.activeCharacter)
			{
				case CharacterEnum.GENE:
					pacManBubbleShooter.SetSuperFillRate(SuperType.BounceChomp, 0.33f);
					break;
				case CharacterEnum.JAILBREAK:
					pacManBubbleShooter.SetSuperFillRate(SuperType.SplitChomp, 0.33f);
					break;
				default:
					pacManBubbleShooter.SetSuperFillRate(SuperType.SuperChomp, 0.33f);
					break;
			}
			// Tracking records the booster flags as they are at this point, so SetPregameBoosters
			// must be called before this method runs for the boosters to appear in the stats.
			LevelStats.BeginTracking(SaveService.Instance.playerData.activeCharacter, m_plusTenActive, m_superPelletActive, m_doubleBoxBooster, m_scoreBooster, m_rainbowPelletActive);

			return bubbleShooter;
        }

        /// <summary>
        /// Creates the HUD for CurGameMode. This must run after InitializeBubbleShooter, because it
        /// reads the mode that method sets and the shooter it created.
        /// </summary>
        protected override BaseGameplayHUD InitializeHUD()
        {
            BaseGameplayHUD tempHud = null;

            // Only Challenge_Mode has its own HUD prefab. Every other mode logs an error and uses
            // hudPrefab.
            switch (CurGameMode)
            {
				case GameType.Challenge_Mode:
					tempHud = Instantiate(m_challengeModeHudPrefab);
					break;
                default:
                    Debug.LogError("GameMode is unknown or set to default. This might be a problem. - " + CurGameMode.ToString());
                    tempHud = Instantiate(hudPrefab) as BaseGameplayHUD;
                    break;
            }

            // After Init, the HUD is stored on the shooter through a hard cast, which throws if
            // the shooter is not a FoodBubbleShooter. HudInstance becomes null if the HUD is not a
            // GameplayHUDCommon.
            tempHud.Init(uiCamera, bubbleShooter);
            ((FoodBubbleShooter) bubbleShooter).HudInstance = tempHud as GameplayHUDCommon;

            return tempHud;
        }

        #endregion

        #region Win/Lose Methods

        /// <summary>
        /// Saves results and opens the win popup first, then plays the win clip and reports
        /// completion.
        /// </summary>
        protected override void Win()
		{
		    SyncLevelResults();
            AudioManager.instance.PlaySoundEffect(m_levelWinClip);
            ReportAnalyticsForLevelWin();
		}

        /// <summary>
        /// Adds the bonus to the score, then saves a LevelResult holding level index, score and
        /// stars, and opens the win popup.
        /// </summary>
        protected virtual void SyncLevelResults()
		{
            int ghostPoints = 0;
		    int bubblePoints = 0;
		    // GetPacAttackBonusScore returns 0, so the score is unchanged here.
		    int totalPoints = GetPacAttackBonusScore(out ghostPoints, out bubblePoints);
            bubbleShooter.score += totalPoints;

		    LevelResult levelResult = new LevelResult();
					
			levelResult.levelIndex = this.levelIndex;
			levelResult.score = bubbleShooter.score;
			levelResult.stars = bubbleShooter.stars;
			saveService.playerData.SaveLevelResult(levelResult);
			
			OpenWinPopup();
		}

        /// <summary>
        /// A lost level also ends in the win popup, after any new high score has been saved and the
        /// emoji tally forced.
        /// </summary>
        protected override void Lose()
        {
			Debug.Log ("High score : " + saveService.playerData.highestScore + ", current score : " + bubbleShooter.score);
            // The high score is updated and saved only when it is strictly beaten.
            if (bubbleShooter.score > saveService.playerData.highestScore)
            {
                saveService.playerData.highestScore = bubbleShooter.score;

                saveService.Save();

                // When logged in to Facebook, every friend ID from FbService.Friends is sent to
                // the high-score push together with the user's ID.
                if(FbService.instance.IsLoggedIn == true) 
                {
                    List<string> elligibleFriendsForPush = new List<string>(FbService.instance.Friends.Keys); 

                    SwrveTransactionalPush.Instance.NewHighScore (elligibleFriendsForPush, FbService.instance.UserID);
                }
            }

			((FoodBubbleShooter)bubbleShooter).ForceEmojiTally ();

			ReportAnalyticsForLevelWin();
			
			// highestScore already equals the score if it was just beaten, so the >= test in
			// OpenWinPopup marks that run as a high score.
			OpenWinPopup();
		}

        #endregion

        #region Pause Methods
        
        /// <summary>
        /// False by default, so pausing is blocked until EnablePauseAfterAFew sets it.
        /// </summary>
        private bool m_canPause;

        private bool CanPause
        {
            get { return m_canPause; }
            set { m_canPause = value; }
        }

        /// <summary>
        /// Opens the pause popup only when CanPause is set. OpenPausePopup applies its own level
        /// check as well.
        /// </summary>
        protected override void Pause()
        {
            if (CanPause)
            {
                OpenPausePopup();
            }
        }

        #endregion

		/// <summary>
		/// For levels other than 0, the intro event closes the intro at once by this route.
		/// </summary>
		private void OpenModeIntroPopup()
		{
			CloseLevelGoalPopup();
		}

		/// <summary>
		/// Tells the shooter the intro has closed and allows pausing after 0.01 seconds.
		/// </summary>
		private void CloseLevelGoalPopup()
		{
			pacManBubbleShooter.IntroPopupClosed ();
			StartCoroutine(EnablePauseAfterAFew(0.01f));
		}
		
		#region Win Popup Methods
		
		/// <summary>
		/// Sends the final score to missions, counts one round played, then finalizes missions, in
		/// that order.
		/// </summary>
		protected virtual void FinishMissionUpdates()
		{
			MissionService.instance.ScorePoints(bubbleShooter.score);
			MissionService.instance.PlayRound();
			MissionService.instance.FinalizeMissions();
		}

		public void ForceFrenzyOff()
		{
			((GameplayHUDCommon)gameplayHud).ForceFrenzyOff();
		}
		
		/// <summary>
		/// Picks the full or low-quality win popup by device class and sets it up. It then hides
		/// the launcher, board, shooter and HUD, so nothing is drawn behind the popup.
		/// </summary>
		protected virtual void OpenWinPopup()
		{
		    EmojiWinPopup winPopup;

            // The two popup names are the only variants. HandleScoreChanged and CloseWinPopup find
            // the open one by checking the full popup first.
            if (QualitySettingsService.IsAwesomeDevice)
		    {
		        winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinPopup");
            }
            else
		    {
                winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinLowPopup");
		    }

			ForceFrenzyOff();

            winPopup.ConfirmEvent += OnWinPopupConfirmClicked;

			// Character indices: HIFIVE 2, GENE 1, JAILBREAK 0. Any other character leaves the
			// popup's existing value.
			switch (SaveService.Instance.playerData.activeCharacter)
			{
				case CharacterEnum.HIFIVE:
					winPopup.character = 2;
					break;
				case CharacterEnum.GENE:
					winPopup.character = 1;
					break;
				case CharacterEnum.JAILBREAK:
					winPopup.character = 0;
					break;
			}

            // The leaderboard result is only logged. The popup's highscore flag comes from the
            // saved highest score instead.
            bool newHighScorePlace = BaseLeaderboardService.instance.ReportNewHighScore(bubbleShooter.score);
            Debug.LogWarning("newHighScorePlace = " + newHighScorePlace);
			// Ties count: a score equal to the stored highest score also marks the popup as a high
			// score.
			winPopup.highscore = bubbleShooter.score >= saveService.playerData.highestScore;

			if (winPopup.highscore)
			{
				MissionService.instance.NewHighScore ();
			}
		    
			winPopup.SetupScoreForPopup(bubbleShooter.score);
		    // From here on, score changes such as the tally update the open win popup.
		    bubbleShooter.ScoreChangedEvent += HandleScoreChanged;

			winPopup.CreateCharacter();

			popupService.OpenPopup(winPopup);

            bgmSetup.PlayTallyMusic();

			// Deactivates the launcher and board before the shooter object that holds them, and
			// the HUD last.
			bubbleShooter.bubbleLauncher.gameObject.SetActive(false);
			bubbleShooter.board.gameObject.SetActive(false);
			bubbleShooter.gameObject.SetActive(false);
			gameplayHud.gameObject.SetActive(false);
		}

		/// <summary>
		/// Always sets both out values to 0 and returns 0.
		/// </summary>
		protected int GetPacAttackBonusScore(out int ghostPoints,out int bubblePoints)
		{
			ghostPoints = 0;
			bubblePoints = 0;
			
		    return 0;
		}

        /// <summary>
        /// Writes the shooter's current score to whichever win popup is open. If neither is on,
        /// nothing is written.
        /// </summary>
        protected virtual void HandleScoreChanged(int score)
        {
            EmojiWinPopup winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinPopup");

            if (!winPopup.isOn)
            {
                winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinLowPopup");
            }

            if (winPopup.isOn)
            {
                winPopup.score = bubbleShooter.score;
            }
        }


        /// <summary>
        /// Invokes the callback synchronously and ends without yielding a wait. StartCoroutine runs
        /// it to the first yield at once, so the callback finishes before StartCoroutine returns.
        /// </summary>
        IEnumerator DelayForPushNotification(Action DelayIsCompleted)
        {
            if (DelayIsCompleted != null)
                DelayIsCompleted();

            yield break;
        }

        protected void OnWinPopupConfirmClicked()
        {
            // Order: clear per-level state, close the win popup (which also finalizes missions),
            // then leave for the world map.
            StartCoroutine(DelayForPushNotification((() => {

                Reset();
                CloseWinPopup();
                GameRestartAction();

            })));
        }

        private void GameRestartAction()
        {
            GoToWorldMap();
        }

        /// <summary>
        /// Updates missions before the popup is closed, finds whichever win popup variant is on,
        /// removes its character and confirm handler, and closes it.
        /// </summary>
        protected virtual void CloseWinPopup()
        {
            // Runs while the score is still final and the popup still open.
            FinishMissionUpdates();

            var winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinPopup");
            
            if (!winPopup.isOn)
            {
                winPopup = popupService.GetPopup<EmojiWinPopup>("EmojiWinLowPopup");
            }

            winPopup.CleanUpCharacter();

            winPopup.ConfirmEvent -= OnWinPopupConfirmClicked;
		    popupService.ClosePopup(winPopup);
        }
		
		#endregion
        
        #region Pause Popup Methods


        /// <summary>
        /// Replay goes through the world map. The music is cleared, CallbackForReplay is queued for
        /// the map controller, and then the pause popup closes and the map opens.
        /// </summary>
        protected void OnPausePopupReplayClicked()
        {
            AudioManager.instance.CleanBackgroundMusic();
	        // FireWhenExists is given CallbackForReplay, which presses the map's level button once
	        // it is called with a WorldScreenController.
	        FireWhenExists.NewFireWhenExists(CallbackForReplay);
			ClosePausePopup();
			GoToWorldMap();
        }

        /// <summary>
        /// Replays with all four boosters off when at least one heart remains. With zero hearts it
        /// opens the buy-lives popup.
        /// </summary>
        private void DoReplay()
        {
            if (saveService.playerData.hearts > 0)
            {
                ReplayTheLevel(levelIndex, new []{false, false, false, false});
            }
            else
            {
                OpenNeedMoreLivesPopup();
            }
        }

        #endregion

        #region Secound Chance Popup

        /// <summary>
        /// Opens the second-chance offer and returns the popup.
        /// </summary>
        public virtual SecondChancePurchasePopUp OpenSecondChancePopup()
        {
            ItemData Item = ItemService.GetItemByName("SecondChance");
            // The gem cost is overwritten from the A/B testing value each time the popup opens.
            Item.itemCostGems = ArBTestingService.GetInt(ArBTestingService.DataPoint.RoundExtendCost);

            SecondChancePurchasePopUp popup = popupService.GetPopup<SecondChancePurchasePopUp>("SecondChancePopup");
            // Passes the emojis still needed and the total. For example, EmojiMax 50 with 42 saved
            // passes 8 and 50.
            popup.Init(Item, CurGameMode, pacManBubbleShooter.EmojiMax - pacManBubbleShooter.EmojiSaved, pacManBubbleShooter.EmojiMax);
            popup.ConfirmEvent += OnSecondChancePopupBuyClicked;
            popup.CancelEvent += OnSecondChancePopupCloseClicked;

            popupService.OpenPopup(popup);

            return popup;
        }

        /// <summary>
        /// Buys a round extension with gems. Without enough gems it opens the gem store instead.
        /// </summary>
        protected virtual void OnSecondChancePopupBuyClicked()
        {
            // A second call in the same frame skips the purchase and only closes the popup, so one
            // click can't charge twice.
            if (m_purchaseFrame != Time.frameCount)
            {
                m_purchaseFrame = Time.frameCount;

                var Item = ItemService.GetItemByName("SecondChance");
                Item.itemCostGems = ArBTestingService.GetInt(ArBTestingService.DataPoint.RoundExtendCost);

				// The cost is read again from the A/B value here rather than reused from the open
				// popup.
				if (saveService.playerData.gems >= Item.itemCostGems)
                {                                   
                    var popup = popupService.GetPopup<SecondChancePurchasePopUp>("SecondChancePopup");
                    popup.playBonusMode = false;
                    popup.processing = false;

                    saveService.playerData.SpendCurrencyTracked(Item.itemCostGems, Item.name, 1, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.BUYSECONDCHANCE);

                    // The popup is closed before play resumes, so its handlers are unsubscribed
                    // first.
                    m_secondChanceBubblesPurchased++;
                    CloseSecondChancePopup();

                    var bubbleShooterAsFood = bubbleShooter as FoodBubbleShooter;
                    bubbleShooterAsFood.BubblesCanBeThrown = true;
                    // The time added is half the A/B RoundExtendTime value. For example, a value
                    // of 30 adds 15.
                    bubbleShooterAsFood.AddTimeToHUDTimer(ArBTestingService.GetInt(ArBTestingService.DataPoint.RoundExtendTime) * 0.5f);
                    
                    bubbleShooterAsFood.HudInstance.ForceFrenzyModeNow();
                    
                    // Sends the "ForceBoardScroll" event to the shooter's PlayMaker state machine.
                    bubbleShooter.GetComponent<PlayMakerFSM>().SendEvent("ForceBoardScroll");
                }
                else
                {
                    // The second-chance popup stays open under the gem store, with its handlers
                    // still attached.
                    OpenGemStorePopup();
                }
            }
            else
            {
                // Same-frame repeat click: the popup is closed without buying.
                CloseSecondChancePopup();
            }
        }

        /// <summary>
        /// Clears the popup's processing flag before closing.
        /// </summary>
        protected virtual void OnSecondChancePopupCloseClicked()
        {
            var popup = popupService.GetPopup<SecondChancePurchasePopUp>("SecondChancePopup");
            popup.processing = false;
            CloseSecondChancePopup();
        }

        /// <summary>
        /// Removes both handlers added in OpenSecondChancePopup, then closes the popup.
        /// </summary>
        protected virtual void CloseSecondChancePopup()
        {
            var popup = popupService.GetPopup<SecondChancePurchasePopUp>("SecondChancePopup");
            popup.ConfirmEvent -= OnSecondChancePopupBuyClicked;
            popup.CancelEvent -= OnSecondChancePopupCloseClicked;

            popupService.ClosePopup(popup);
        }

        #endregion

        #region Gem Store

	    /// <summary>
	    /// Set when a gem purchase succeeds. CloseGemStorePopup reads it to decide whether to fire
	    /// the "closed" trigger, and the buy-lives flow reuses it.
	    /// </summary>
	    private bool m_madeStorePurchase = false;

        /// <summary>
        /// Clears the purchase flag, then subscribes close, success and failure handlers, sends
        /// analytics and opens the store.
        /// </summary>
        public void OpenGemStorePopup()
		{
		    m_madeStorePurchase = false;

			GemStorePopup popup = popupService.GetPopup<GemStorePopup>("GemStorePopup");
		    popup.CloseEvent += CloseGemStorePopup;
		    popup.PurchaseSuccessfulShowRewardPopupEvent += PurchaseSuccessComplete;
		    popup.PurchaseFailedEvent += PurchaseFailed;

			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.OPEN);
	        Sony.SonyServices.FireInAppMessageTrigger("iam.GemShop.open", null);

		    popupService.OpenPopup(popup);
		}

		/// <summary>
		/// The flag is set before CloseGemStorePopup, so that close skips the "iam.GemShop.closed"
		/// trigger.
		/// </summary>
		private void PurchaseSuccessComplete(ItemData item)
	    {
			m_madeStorePurchase = true;
			
			CloseGemStorePopup();
	        OpenSuccessPopup(item);
	    }

	    /// <summary>
	    /// Closes the store first, then shows a message by reason: no internet, purchases disabled,
	    /// or a generic failure for any other reason.
	    /// </summary>
	    private void PurchaseFailed(ItemData item, PurchaseFailReasonEnum error)
		{
            CloseGemStorePopup();
            switch (error)
            {
                case PurchaseFailReasonEnum.PurchaseFailed_NoInternet:
                    OpenNoInternetPopup();
                    break;
                case PurchaseFailReasonEnum.PurchaseFailed_NotEnabled:
                    OpenPurchaseDisabledPopup();
                    break;
                default:
                    OpenPurchaseFailPopup();
                    break;
            }
		}
        /// <summary>
        /// Removes the three handlers added in OpenGemStorePopup and closes the store.
        /// </summary>
        private void CloseGemStorePopup()
        {
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.CLOSE);
            GemStorePopup popup = popupService.GetPopup<GemStorePopup>("GemStorePopup");
            popup.CloseEvent -= CloseGemStorePopup;
            popup.PurchaseSuccessfulShowRewardPopupEvent -= PurchaseSuccessComplete;
	        popup.PurchaseFailedEvent -= PurchaseFailed;
            // The "closed" trigger fires only if no purchase succeeded since the store was opened.
            if (!m_madeStorePurchase)
            {
		        Sony.SonyServices.FireInAppMessageTrigger("iam.GemShop.closed", null);
            }
            popupService.ClosePopup(popup);
        }

        /// <summary>
        /// All three failure messages share one GenericFailPopup and the same close handler, so
        /// ClosePurchasePopup closes any of them.
        /// </summary>
        private void OpenNoInternetPopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent += OnClosePurchaseFailPopup;
            popup.ConfirmEvent += OnClosePurchaseFailPopup;

            popup.SetText(QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_InternetTitle"),
		                  QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_InternetBody"));

            popupService.OpenPopup(popup);
        }

        void OnCloseNoInternetPopup()
        {
            CloseNoInternetPopup();
        }

        void CloseNoInternetPopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent -= OnClosePurchaseFailPopup;
            popup.ConfirmEvent -= OnClosePurchaseFailPopup;

            popupService.ClosePopup(popup);
        }
        
		/// <summary>
		/// Uses the same popup and handlers as OpenNoInternetPopup, with the purchase-disabled
		/// text.
		/// </summary>
		private void OpenPurchaseDisabledPopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent += OnClosePurchaseFailPopup;
            popup.ConfirmEvent += OnClosePurchaseFailPopup;
            popup.SetText(QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_PurchaseDisabledTitle"),
		                  QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_PurchaseDisabledBody"));

            popupService.OpenPopup(popup);
        }

        void OnClosePurchaseDisabledPopup()
        {
            ClosePurchaseDisabledPopup();
        }

        void ClosePurchaseDisabledPopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent -= OnClosePurchaseFailPopup;
            popup.ConfirmEvent -= OnClosePurchaseFailPopup;

            popupService.ClosePopup(popup);
        }

        /// <summary>
        /// Uses the generic purchase-failed text, for any failure reason not handled separately.
        /// </summary>
        void OpenPurchaseFailPopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent += OnClosePurchaseFailPopup;
            popup.ConfirmEvent += OnClosePurchaseFailPopup;

            popup.SetText(QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_PurchaseFailedTitle"),
		                  QuameVio.Frameworks.Localization.Localization.GetText("GenericFailPopup_PurchaseFailedBody"));

            popupService.OpenPopup(popup);
        }

        void OnClosePurchaseFailPopup()
        {
            ClosePurchasePopup();
        }

        /// <summary>
        /// Removes both handlers and closes the shared fail popup.
        /// </summary>
        void ClosePurchasePopup()
        {
            GenericFailPopup popup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            popup.CancelEvent -= OnClosePurchaseFailPopup;
            popup.ConfirmEvent -= OnClosePurchaseFailPopup;

            popupService.ClosePopup(popup);
        }

        /// <summary>
        /// Shows the bought item and closes on confirm. It is opened after the gem store has
        /// already closed.
        /// </summary>
        public void OpenSuccessPopup(ItemData item)
		{
		    PurchaseSuccessfulPopup popup = popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");
			popup.ConfirmEvent += CloseSuccessPopup;
			popup.Init(item);
			popupService.OpenPopup(popup);
		}

		private void CloseSuccessPopup()
		{
			PurchaseSuccessfulPopup popup = popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");
			popup.ConfirmEvent -= CloseSuccessPopup;
			popupService.ClosePopup(popup);
		}

		#endregion

		/// <summary>
		/// boosterActive needs at least four entries, read as obstacle, super, rainbox and plus
		/// ten. They are stored under the given configuration keys before Replay runs.
		/// </summary>
		protected virtual void ReplayTheLevel(int levelIndex, bool[] boosterActive)
        {
            QuameVio.BubbleShooter.BaseGameInitializer.SetLevelConfiguration("levelIndex", levelIndex);
            QuameVio.BubbleShooter.BaseGameInitializer.SetLevelConfiguration("obstacleBoosterActive", boosterActive[0]);
            QuameVio.BubbleShooter.BaseGameInitializer.SetLevelConfiguration("superBoosterActive", boosterActive[1]);
            QuameVio.BubbleShooter.BaseGameInitializer.SetLevelConfiguration("rainboxBoosterActive", boosterActive[2]);
            QuameVio.BubbleShooter.BaseGameInitializer.SetLevelConfiguration("plusTenBoosterActive", boosterActive[3]);

            Replay();
        }

		/// <summary>
		/// Awards only the plus-ten, super pellet and score boosters that are active. Rainbow
		/// pellet and obstacle swap get no award here.
		/// </summary>
		public void SetPreGameBoosterBanner()
		{
			if (m_plusTenActive)
            {
				pacManBubbleShooter.AwardPlusTenBubbles();
            }
            if (m_superPelletActive)
            {
				pacManBubbleShooter.AwardSuperPellet();
            }
			if (m_scoreBooster)
			{
				pacManBubbleShooter.AwardScoreBooster();
			}
		}

		#region Need More Lives Methods
		
		/// <summary>
		/// The purchase flag is reset after the popup opens. CloseMoreLivesPopup reads it to decide
		/// whether to fire the "closed" trigger.
		/// </summary>
		protected void OpenNeedMoreLivesPopup()
		{
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.OPEN);
			BuyLivesPopup popup = popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");
			popup.Init(ItemService.GetItemByName("Hearts"));
		    popup.ConfirmEvent += OnNeedMoreLivesPopupBuyClicked;
		    popup.CancelEvent += OnNeedMoreLivesPopupCloseClicked;
		    popupService.OpenPopup(popup);

            Sony.SonyServices.FireInAppMessageTrigger("iam.HeartShop.open", null);
            m_madeStorePurchase = false;
        }
		
		/// <summary>
		/// Buys hearts with gems, using the same same-frame guard as the second-chance purchase.
		/// </summary>
		protected void OnNeedMoreLivesPopupBuyClicked()
		{
			if (m_purchaseFrame != Time.frameCount)
			{
				m_purchaseFrame = Time.frameCount;

				var Item = ItemService.GetItemByName("Hearts");
				
				// If hearts are already at the maximum, the popup only closes, with no charge.
				if (saveService.playerData.hearts < GamePlayConsts.MAX_HEARTS)
				{
					if (saveService.playerData.gems >= Item.itemCostGems)
					{
						//Update Player Hearts
						saveService.playerData.hearts += Item.itemQuantity;
						
						// The new total is capped at the maximum. For example, 3 hearts plus a
						// pack of 5 with MAX_HEARTS 5 gives 8, then 5. The gem cost is not reduced
						// when the cap applies.
						if (saveService.playerData.hearts > GamePlayConsts.MAX_HEARTS)
						{
							saveService.playerData.hearts = GamePlayConsts.MAX_HEARTS;
						}
						
						Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.PURCHASE, Item.name);
						Sony.Analytics.CurrencyEvent(CurrencyTypeEnum.HEARTS, Sony.CurrencyEffectorEnum.BUYHEARTS, Item.itemQuantity);
						saveService.playerData.SpendCurrencyTracked(Item.itemCostGems, Item.name, 1, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.BUYHEARTS);
                        Sony.SonyServices.FireInAppMessageTrigger("iam.HeartShop.purchasemade", null);
                        m_madeStorePurchase = true;
						saveService.Save();
						CloseMoreLivesPopup();
					}
					else
					{
						OpenGemStorePopup();
					}
				}
				else
				{
					// Hearts already full: close without charging.
					CloseMoreLivesPopup();
				}
			}
			else
			{
				// Same-frame repeat click: close only.
				CloseMoreLivesPopup();
			}
		}
		
		/// <summary>
		/// Declining to buy lives also leaves the level for the world map.
		/// </summary>
		private void OnNeedMoreLivesPopupCloseClicked()
		{
			CloseMoreLivesPopup();
			GoToWorldMap();
		}

		/// <summary>
		/// Removes both handlers and closes the popup. The "iam.HeartShop.closed" trigger fires
		/// only when a purchase was made.
		/// </summary>
		private void CloseMoreLivesPopup()
		{
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.CLOSE);
			BuyLivesPopup popup = popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");
			popup.ConfirmEvent -= OnNeedMoreLivesPopupBuyClicked;
			popup.CancelEvent -= OnNeedMoreLivesPopupCloseClicked;
			popupService.ClosePopup(popup);
            if(m_madeStorePurchase)
            {
		        Sony.SonyServices.FireInAppMessageTrigger("iam.HeartShop.closed", null);
            }
        }

		#endregion

		#region Pause Methods
		
		/// <summary>
		/// On player level 1 nothing happens at all. Otherwise it pauses the HUD timers and frenzy
		/// and blocks throwing.
		/// </summary>
		private void OpenPausePopup()
		{
		    if(SaveService.Instance.playerData.playerLevel!=1) {
		    	(gameplayHud as GameplayHUDCommon).ForcePauseGame(true);
		    	(gameplayHud as GameplayHUDCommon).ForceFrenzyPause(true);

		    	// Throwing is blocked even if the popup is already open.
		    	pacManBubbleShooter.BubblesCanBeThrown = false;

		    	PausePopup popup = popupService.GetPopup<PausePopup>("PausePopup");
		    	
		    	// Handlers are added only when the popup is not already on, so calling this twice
		    	// doesn't subscribe them twice.
		    	if (!popup.isOn)
		    	{
					Sony.Analytics.BasicEvent("pause_open");

		    		popup.SetSfxToggleValue(AudioManager.instance.sfxVolume > 0);
		    		popup.SetBgmToggleValue(AudioManager.instance.bgmVolume > 0);
			    	
		    	    popup.SfxToggleEvent += OnPausePopupSfxToggled;
		    	    popup.BgmToggleEvent += OnPausePopupBgmToggled;
		    	    popup.QuitEvent += OnPausePopupQuitClicked;
		    	    popup.CloseEvent += OnPausePopupCloseClicked;
		    	    popup.ReplayEvent += OnPausePopupReplayClicked;
			    	
		    		popupService.OpenPopup(popup);

		    		// Set only when the popup actually opens. The focus and pause callbacks check
		    		// it to avoid reopening.
		    		m_isPaused = true;
		    	}
		    }
		}

        /// <summary>
        /// Clears the paused flag, closes the popup, then resumes the HUD timers and frenzy.
        /// </summary>
        private void OnPausePopupCloseClicked()
        {
            m_isPaused = false;
            ClosePausePopup();

            (gameplayHud as GameplayHUDCommon).ForcePauseGame(false);
            (gameplayHud as GameplayHUDCommon).ForceFrenzyPause(false);
        }
	    
		/// <summary>
		/// Sound effects toggle between full volume (1) and mute (0).
		/// </summary>
		private void OnPausePopupSfxToggled(bool isOn)
		{
			AudioManager.instance.SetSoundEffectsVolume(isOn ? 1f : 0f);
		}
		
		/// <summary>
		/// Music toggles between half volume (0.5) and mute (0).
		/// </summary>
		private void OnPausePopupBgmToggled(bool isOn)
		{
			AudioManager.instance.SetBackgroundMusicVolume(isOn ? 0.5f : 0f);
		}
		
		/// <summary>
		/// The pause popup is closed before the confirm popup opens.
		/// </summary>
		private void OnPausePopupQuitClicked()
		{
			ClosePausePopup();
            OpenAreYouSurePopup();
		}
		
		/// <summary>
		/// Restores timeScale to 1 and allows throwing again before unsubscribing the five handlers
		/// and closing the popup.
		/// </summary>
		private void ClosePausePopup()
		{
			Sony.Analytics.BasicEvent("pause_close");

			// Resets the time scale to 1 on every close, whatever it was before.
			Time.timeScale = 1;

			pacManBubbleShooter.BubblesCanBeThrown = true;

			PausePopup popup = popupService.GetPopup<PausePopup>("PausePopup");
			popup.SfxToggleEvent -= OnPausePopupSfxToggled;
			popup.BgmToggleEvent -= OnPausePopupBgmToggled;
			popup.QuitEvent -= OnPausePopupQuitClicked;
		    popup.CloseEvent -= OnPausePopupCloseClicked;
		    popup.ReplayEvent -= OnPausePopupReplayClicked;
			popupService.ClosePopup(popup);
		}
	    
		#region AreYouSure Popup Methods
		
		/// <summary>
		/// Asks the player to confirm quitting. Yes leaves the level, and No resumes play.
		/// </summary>
		private void OpenAreYouSurePopup()
		{
		    ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("AreYouSure");
		    popup.ConfirmEvent += OnAreYouSureYesClicked;
		    popup.CancelEvent += OnAreYouSureNoClicked;
			popupService.OpenPopup(popup);
		}

		/// <summary>
		/// Clears the paused flag and closes the confirm popup before leaving.
		/// </summary>
		private void OnAreYouSureYesClicked()
	    {
	        Sony.SonyServices.FireInAppMessageTrigger("iam.level.quit", null);
	        m_isPaused = false;
			CloseAreYouSurePopup();
	        LeaveLevelByQuit();
		}
		
		/// <summary>
		/// Resumes the HUD timers and frenzy that OpenPausePopup paused.
		/// </summary>
		private void OnAreYouSureNoClicked()
		{
			(gameplayHud as GameplayHUDCommon).ForcePauseGame(false);
			(gameplayHud as GameplayHUDCommon).ForceFrenzyPause(false);
			
			m_isPaused = false;
	        CloseAreYouSurePopup();
		}

		/// <summary>
		/// Removes both handlers and closes the confirm popup.
		/// </summary>
		private void CloseAreYouSurePopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("AreYouSure");
		    popup.ConfirmEvent -= OnAreYouSureYesClicked;
		    popup.CancelEvent -= OnAreYouSureNoClicked;
			popupService.ClosePopup(popup);
		}
		
		#endregion
		
		/// <summary>
		/// Clears the music, records a QUIT outcome, fires the quit trigger and returns to the
		/// world map.
		/// </summary>
		protected virtual void LeaveLevelByQuit()
		{
			AudioManager.instance.CleanBackgroundMusic();

			LevelStats.FinishTracking(LevelOutcome.QUIT);

			Sony.SonyServices.FireInAppMessageTrigger("iam.level.quit", null);

			GoToWorldMap();
		}
		#endregion

        /// <summary>
        /// Unity calls this on focus change. It pauses only after the first move and before game
        /// over. It does not check CanPause.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!bubbleShooter) {return;}
            // No pause popup before the first move or after the game ends.
            if (!bubbleShooter.didMakeAMove || bubbleShooter.isGameOver) {return;}
            if (!hasFocus && !IsPaused) {OpenPausePopup();}
        }

        /// <summary>
        /// Same rules as OnApplicationFocus, for the application pause callback.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!bubbleShooter) {return;}
            if (!bubbleShooter.didMakeAMove || bubbleShooter.isGameOver) {return;}
            if (paused && !IsPaused) {OpenPausePopup();}
        }

        /// <summary>
        /// Always returns false, whatever the level index.
        /// </summary>
        protected bool HasWonBefore(int thisLevelIndex)
        {
            bool hasWonDefault = false;
            return hasWonDefault;
        }

        /// <summary>
        /// Clears the second-chance count, four booster flags and both timers. m_scoreBooster and
        /// m_doubleBoxBooster are left as they are.
        /// </summary>
        protected void Reset()
        {
            m_secondChanceBubblesPurchased = 0;

            m_superPelletActive = false;
            m_rainbowPelletActive = false;
            m_obstacleSwapActive = false;
            m_plusTenActive = false;

            m_gamePlayTimer = 0;
            m_starOneTimer = 0;
        }

        /// <summary>
        /// Advances the analytics timers, then runs the base update.
        /// </summary>
        protected override void Update()
        {
			// debug addition
			if(UnityEngine.Input.GetKeyDown(KeyCode.Comma))
			{
				// The Comma key sets the queue to 2 bubbles.
				bubbleShooter.bubbleQueue.bubbleCount = 2;
			}

            //Determine analytics values
            if (!m_isPaused)
            {
                // The play timer stops once the game is won.
                if (!bubbleShooter.IsGameWon())
                {
                    m_gamePlayTimer += Time.deltaTime;
                }
                // This timer runs only while the score is below the first-star threshold.
                if (bubbleShooter.score < bubbleShooter.starScore1)
                {
                    m_starOneTimer += Time.deltaTime;
                }
            }

            base.Update();
        }

        #region Android Back Button
        /// <summary>
        /// Android back button: with no popup open it tries to pause, and with a popup open it
        /// closes that popup.
        /// </summary>
        private void HandleAndroidBackButton()
        {
            // With no popup, pausing also needs CanPause and enabled shooter input.
            if (popupService.activePopup == null)
            {
                if (CanPause && pacManBubbleShooter.inputEnabled)
                {
                    OpenPausePopup();
                }
            }
            else if (!popupService.isTransitioning)
            {
                // Presses during a popup transition are ignored. Otherwise the active popup gets a
                // forced-close event.
                popupService.activePopup.DispatchForcedCloseEvent();
            }
        }
        #endregion

        public void TurnBkgOn()
        {
            bgmSetup.TurnBkgOn();
        }

        public void TurnBkgOff()
        {
            bgmSetup.TurnBkgOff();
        }

        #region CameraShake
        /// <summary>
        /// Set from Init and used by the shooter's camera-shake requests.
        /// </summary>
        public CameraShake CamShake { get; private set; }

        /// <summary>
        /// Starts the shake on the CameraShake passed to Init.
        /// </summary>
        private void HandleRequestCameraShakeEvent ()
		{
			CamShake.StartShake ();
		}

		public void AddToCameraShake(Transform trans, bool useHUDIntensity)
		{
		
		}
        #endregion

        #region Frenzy Music Methods
        /// <summary>
        /// Switches to the frenzy music track, then turns the frenzy background on. FrenzyBkgOff
        /// reverses both steps.
        /// </summary>
        public void FrenzyBkgOn()
		{
			bgmSetup.PlayFrenzyModeMusic();
            bgmSetup.FrenzyBkgOn();
		}

		public void FrenzyBkgOff()
		{
			bgmSetup.PlayNormalModeMusic();
            bgmSetup.FrenzyBkgOff();
		}

	    #endregion
		
	}
}
