/*
 * Runs the HUD for a timed bubble-shooter round. Setup resets the timer and super meter UI, and it
 * subscribes to the shooter's input toggle, so the other shooter event handlers are bound only
 * while input is enabled. A start coroutine plays a countdown or a first-level intro. It then sets
 * the started and unpaused flags, and Update counts the clock down from there, firing TimeOutEvent
 * once per time-out. Super meter increases are animated by overlapping coroutines that share a
 * counter, and the super is triggered when the last of them finishes with the slider full. Frenzy
 * events are forwarded straight to the FrenzyMeter.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
	public class GameplayHUDCommon : BaseGameplayHUD
	{
		#region Inspector Fields
		[SerializeField]
		private Slider m_superSlider = null;
        [SerializeField]
        private Button m_superButton = null;
        [SerializeField]
        private Image m_image = null;
        [SerializeField]
        private Image m_imageFill = null;
        [SerializeField]
        private Image m_imageButton = null;
        [SerializeField]
        private Sprite[] m_superImages = null;

        /// <summary>
        /// Null when the shooter reports no super with a positive fill rate; otherwise Setup sets
        /// it to the last positive type in the order SuperChomp, SplitChomp, BounceChomp,
        /// LineChomp.
        /// </summary>
        public System.Nullable<SuperType> hasSuperType { get; set; }

		[SerializeField]
		private Transform m_superEffectReady = null;
        /// <summary>
        /// Indexed by super type in UpdateSuperCounterRoutine: 1 for SplitChomp, 2 for BounceChomp,
        /// and 0 for every other type.
        /// </summary>
        [SerializeField]
        private Transform[] m_superEffectReadySuperTypes = null;
        [SerializeField]
        private AudioClip m_superReadySfx = null;

        [SerializeField]
        private Animator m_hudFirendsIconGlow = null;

        [SerializeField]
        private GameObject m_topHUD = null;
        [SerializeField]
        private GameObject m_bottomHUD = null; 

		[SerializeField]
		private Text m_emojiText = null;
		[SerializeField]
		private Transform m_emojiHUDFlyToLoc = null;

		[SerializeField]
		private Button m_debugBonusModeTrigger = null;
		[SerializeField]
		private Button m_debugLoseTrigger = null;
		[SerializeField]
		private Button m_debugTimeEndTrigger = null;

		[SerializeField]
		private FrenzyMeter m_frenzyMeter = null;
		
		[SerializeField]
		private Text m_timerText = null;
		[SerializeField]
		private Image m_timerSlider = null;
		
		[SerializeField]
		private GameObject m_countdownPrefab = null;
		[SerializeField]
		private AudioClip m_countdownSFX = null;
		
		[SerializeField]
		private ParticleSystem m_clockHUDEffect = null;
		
		[SerializeField]
		private Transform m_clockHUDFlyToWorldLoc = null;
		
		[SerializeField]
		private Animator m_lowTimeAnim = null;
		
		[SerializeField]
		private GameObject m_timesUpPrefab = null;
		[SerializeField]
		private GameObject m_bonusModePrefab = null;
		
		[SerializeField]
		private Transform m_timesUpFlyToLoc = null;
        #endregion

        #region Fields
        /// <summary>
        /// While true, UpdateCalled leaves the clock untouched even though the game runs.
        /// </summary>
        public bool timerFreeze;
        private float m_timeLeft;
        private bool m_allowSuperButtonClick = true;
		/// <summary>
		/// Makes TimeOutEvent fire only once per time-out; added time clears it so a later time-out
		/// can fire again.
		/// </summary>
		private bool m_timeOutCalled;
		/// <summary>
		/// Gates the clock; only the start coroutines and ForcePauseGame set it to true.
		/// </summary>
		private bool m_hasStarted;
		private float m_timerMax;
        private bool m_bonusModeActive = false;
        
        /// <summary>
        /// Number of super fill coroutines still running; the ready sound and auto-trigger wait
        /// until it drops back to 0.
        /// </summary>
        public int superCounterLock = 0;
        /// <summary>
        /// Set by any fill coroutine that sees the slider reach 1, and consumed by the last one to
        /// finish.
        /// </summary>
        public bool superCounterReadyLock = false;
        #endregion

        #region variables
        private GameObject m_dimObj = null;
        private FoodBubbleShooter m_foodBubbleShooter = null;
        private PopupService m_popupService = null;
        private SaveService m_saveService = null;
        private ActualGame m_actualGame = null;
        #endregion

		#region Properties
		
		private const float LOW_TIME_THRESHOLD = 10;
		private readonly string ANIM_LOW_TIME_FLAG_NAME = "LowTime";
        #endregion

        #region Events
        public event System.Action TimeOutEvent;
        #endregion
		
		public float timeLeft
		{
			get {
			    return m_timeLeft;
			}
		}
		
		/// <summary>
		/// Subscribers are attached directly to m_frenzyMeter, so that field must be assigned
		/// before anyone adds or removes a handler.
		/// </summary>
		public event System.Action FrenzyModeTriggeredOnEvent
		{
			add
			{
				m_frenzyMeter.FrenzyModeTriggeredOnEvent += value;
			}
			remove
			{
				m_frenzyMeter.FrenzyModeTriggeredOnEvent -= value;
			}
		}
		
		public event System.Action FrenzyModeTriggeredOffEvent
		{
			add
			{
				m_frenzyMeter.FrenzyModeTriggeredOffEvent += value;
			}
			remove
			{
				m_frenzyMeter.FrenzyModeTriggeredOffEvent -= value;
			}
		}
        #region My Functions
        protected override void Setup()
        {
            // The debug buttons start hidden; UpdateDebugState shows them later when the debug
            // visibility event fires.
            if (m_debugBonusModeTrigger != null)
            {
                m_debugBonusModeTrigger.gameObject.SetActive(false);
                m_debugLoseTrigger.gameObject.SetActive(false);
                m_debugTimeEndTrigger.gameObject.SetActive(false);
            }
            
            base.Setup();
                        
            // Bind and UnBind follow the shooter's input state through this event, so shooter
            // events are only handled while input is enabled.
            foodBubbleShooter.InputEnabledChangeEvent += SetButtonsEnabled;
			// Primes the count display with the current value, since the count event is only
			// handled after Bind.
			HandleFoodBubbleCountUpdated(foodBubbleShooter.FoodCount);
            
            hasSuperType = null;

            // The super UI is only managed when both the button and the slider are assigned;
            // otherwise it is left as authored.
            if (m_superButton != null && m_superSlider != null)
            {
                if (foodBubbleShooter.GetSuperFillRate(SuperType.SuperChomp) > 0)
                    hasSuperType = SuperType.SuperChomp;
                if (foodBubbleShooter.GetSuperFillRate(SuperType.SplitChomp) > 0)
                    hasSuperType = SuperType.SplitChomp;
                if (foodBubbleShooter.GetSuperFillRate(SuperType.BounceChomp) > 0)
                    hasSuperType = SuperType.BounceChomp;
                if (foodBubbleShooter.GetSuperFillRate(SuperType.LineChomp) > 0)
                    hasSuperType = SuperType.LineChomp;

                if (hasSuperType != null)
                {
                    m_superSlider.gameObject.SetActive(true);
                    m_imageButton.gameObject.SetActive(true);
                    m_superButton.gameObject.SetActive(true);
                    // m_superImages holds pairs: the base sprite at an even index and the fill and
                    // button sprite at the next odd index, so at least six entries are needed.
                    // LineChomp falls through to the SuperChomp pair.
                    switch (hasSuperType.Value)
                    {
                        case SuperType.SplitChomp:
                            m_image.sprite = m_superImages[2];
                            m_imageFill.sprite = m_superImages[3];
                            m_imageButton.sprite = m_superImages[3];
                            break;
                        case SuperType.BounceChomp:
                            m_image.sprite = m_superImages[4];
                            m_imageFill.sprite = m_superImages[5];
                            m_imageButton.sprite = m_superImages[5];
                            break;
                        case SuperType.SuperChomp:
                            m_image.sprite = m_superImages[0];
                            m_imageFill.sprite = m_superImages[1];
                            m_imageButton.sprite = m_superImages[1];
                            break;
                        default:
                            m_image.sprite = m_superImages[0];
                            m_imageFill.sprite = m_superImages[1];
                            m_imageButton.sprite = m_superImages[1];
                            break;
                    }
                }
                else
                {
                    m_superButton.gameObject.SetActive(false);
                    m_superSlider.gameObject.SetActive(false);
                    m_imageButton.gameObject.SetActive(false);
                }
            }
            
            // The start time also becomes the bar maximum, so later added time can push timeLeft
            // above m_timerMax.
            m_timeLeft = GamePlayConsts.LEVEL_START_TIME;
			m_timerMax = m_timeLeft;
            UpdateTimerText();
            m_timeOutCalled = false;
			m_hasStarted = false;
			// The frenzy meter stays empty and paused until a countdown finishes.
			m_frenzyMeter.FillRate = 0;
			m_frenzyMeter.IsPaused = true;
            if(saveService.playerData.playerLevel == 1)
            {
                pauseButton.gameObject.SetActive(false);
            }
        }
        
        public override void StartGame ()
        {			
			// Levels above 1 get the countdown; level 1 goes through the intro path instead.
			if(SaveService.Instance.playerData.playerLevel > 1)
			{
				StartCoroutine(ShowCountDown());
			}
			else
			{
				StartCoroutine(StartAfterLoad() );
			}
		}
		
		/// <summary>
		/// Skips the four-frame and 2 s lead-in, but still plays the 3.5 s countdown.
		/// </summary>
		public void StartGameQuickly()
		{
			StartCoroutine(ShowCountDown(true));
		}
		
		/// <summary>
		/// Also sets m_hasStarted to the opposite of the pause flag, so unpausing here starts the
		/// clock even if no countdown ran.
		/// </summary>
		public void ForcePauseGame(bool value)
		{
			IsGamePaused = value;
			m_hasStarted = !value;
			m_frenzyMeter.IsPaused = value;
        }
        
        /// <summary>
        /// Waits four frames and then starts the intro. After 2 s it unpauses the game, but leaves
        /// the frenzy meter paused from Setup.
        /// </summary>
        IEnumerator StartAfterLoad()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

            FTUEManager.instance.FTUELevelStart();
			
			yield return new WaitForSeconds(2);
            
			m_hasStarted = true;
			IsGamePaused = false;

            foodBubbleShooter.HudCountDownDone();
        }
        
        /// <summary>
        /// Timeline: an optional four frames plus 2 s, then the countdown prefab, the sound after
        /// 1.5 s, and the unpause 2 s after that. Boosters are set up before the prefab appears.
        /// </summary>
        IEnumerator ShowCountDown(bool rush = false)
		{
			m_hasStarted = false;
			IsGamePaused = true;
			
			if(!rush)
			{
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				
				yield return new WaitForSeconds(2);
			}

            foodBubbleShooter.SetupPregameBoosters();
			
			GameObject countdownInstance = Instantiate(m_countdownPrefab) as GameObject;
			countdownInstance.transform.ParentToAndReset(this.transform);

			IsGamePaused = true;
			yield return new WaitForSeconds(1.5f);
			if(m_countdownSFX != null)
				AudioManager.instance.PlaySoundEffect(m_countdownSFX);
				
			yield return new WaitForSeconds(2);
			
			IsGamePaused = false;
			m_hasStarted = true;
			m_frenzyMeter.IsPaused = false;
			foodBubbleShooter.HudCountDownDone();
			
			Destroy(countdownInstance);
		}
        
        public void ShowTimesUpBonusMode(float duration)
		{
			pauseButton.gameObject.SetActive(false);

			StartCoroutine(DoShowTimesUpBonusMode(duration));
		}
		
	    /// <summary>
	    /// Keeps BonusModeActive true for duration + 5.7 s. Example: a duration of 4 shows the
	    /// time's-up prefab for 2 s and the bonus prefab for 7.7 s. While the flag is set, super
	    /// fills are ignored, the super button is not auto-pressed and the low-time animation is
	    /// off.
	    /// </summary>
	    IEnumerator DoShowTimesUpBonusMode(float duration)
		{
			BonusModeActive = true;
			
			GameObject timeisUpInstance = Instantiate(m_timesUpPrefab) as GameObject;
			timeisUpInstance.transform.ParentToAndReset(this.transform);
			
			yield return new WaitForSeconds(duration / 2f);
			
			Destroy(timeisUpInstance);
			
			GameObject bonusModeInstance = Instantiate(m_bonusModePrefab) as GameObject;
			bonusModeInstance.transform.ParentToAndReset(this.transform);
			
			yield return new WaitForSeconds(duration / 2f);
			
			yield return new WaitForSeconds(0.7f);
			
			yield return new WaitForSeconds(5);
			
			Destroy(bonusModeInstance);
			
			BonusModeActive = false;
		}

		public bool BonusModeActive
		{
			get 
			{
				return m_bonusModeActive;
			}
            private set
			{
				m_bonusModeActive = value;
			}
		}
		
		public void ForceFrenzyOff()
		{
			m_frenzyMeter.ForceModeOff();
		}
		
		public void ForceFrenzyPause(bool value)
		{
			m_frenzyMeter.IsPaused = value;
		}

		#region booster buttons
		public void BoosterButton1Clicked()
		{
		}
		
		bool BoosterButton1IsActive()
		{
			return false;
		}
		
		public void BoosterButton2Clicked()
		{
		}
		
		bool BoosterButton2IsActive()
		{
			return false;
		}
		
		public void BoosterButton3Clicked()
		{
		}
		
		bool BoosterButton3IsActive()
		{
			return false;
		}
		#endregion
		
		/// <summary>
		/// Returns false only for type 1 when the rainbow booster came from a rainbow pellet; every
		/// other path returns true.
		/// </summary>
		bool CheckIfBoosterAllowed(int boosterType)
		{
			if(boosterType == 1)
			{
				if(foodBubbleShooter.IsRainbowBoosterFromRainbowPellet())
				{
					return false;
				}
			}
			
			if(foodBubbleShooter.bubbleQueue.bubblesGenerated > 2 && foodBubbleShooter.bubbleQueue.bubblesGenerated <= 8)
			{
				return true;
			}
			
			return true;
		}

		private void SetButtonsEnabled(bool enabled)
		{
			if (enabled)
			{
				Bind();
			}
			else
			{
				UnBind();
			}
		}

		/// <summary>
		/// Each Bind needs a matching UnBind, because C# events accept the same handler twice, and
		/// a second Bind would then run every handler twice. UpdateSuperButtonState deliberately
		/// gets two handlers, which UnBind removes as a pair.
		/// </summary>
		protected override void Bind()
		{
			base.Bind();

			if (foodBubbleShooter != null)
			{
				foodBubbleShooter.FoodBubbleCountUpdatedEvent += HandleFoodBubbleCountUpdated;
				foodBubbleShooter.UpdateSuperCounterEvent += HandleUpdateSuperCounterEvent;
				foodBubbleShooter.UpdateSuperButtonState += HandleUpdateSuperState;
                foodBubbleShooter.UpdateSuperButtonState += AutoActivateSuper;
                foodBubbleShooter.EmojiCountUpdatedEvent += HandleEmojiCountUpdatedEvent;
				foodBubbleShooter.BubbleInutChangedEvent += HandleInGamePauseEvent;
				foodBubbleShooter.ReportMatchMadeEvent += HandleReportMatchMadeEvent;
				foodBubbleShooter.AddTimeToHUDTimerEvent += HandleAddTimeToHUDTimerEvent;
				
				DebugButtonVisible.DebugButtonVisiblityEvent += UpdateDebugState;
			}
		}

		protected override void UnBind()
		{
			base.UnBind();

			if (foodBubbleShooter != null)
			{
				foodBubbleShooter.FoodBubbleCountUpdatedEvent -= HandleFoodBubbleCountUpdated;
				foodBubbleShooter.UpdateSuperCounterEvent -= HandleUpdateSuperCounterEvent;
                foodBubbleShooter.UpdateSuperButtonState -= HandleUpdateSuperState;
                foodBubbleShooter.UpdateSuperButtonState -= AutoActivateSuper;
                foodBubbleShooter.EmojiCountUpdatedEvent -= HandleEmojiCountUpdatedEvent;
				foodBubbleShooter.BubbleInutChangedEvent -= HandleInGamePauseEvent;
				foodBubbleShooter.ReportMatchMadeEvent -= HandleReportMatchMadeEvent;
				foodBubbleShooter.AddTimeToHUDTimerEvent -= HandleAddTimeToHUDTimerEvent;
				
				DebugButtonVisible.DebugButtonVisiblityEvent -= UpdateDebugState;
			}
		}

        /// <summary>
        /// The short delay lets the slider settle before HandleSuperChompClick checks whether it is
        /// full.
        /// </summary>
        protected virtual void AutoActivateSuper(bool unlocked)
        {
            StartCoroutine(AutoActivateSuperRoutine());
        }

        protected IEnumerator AutoActivateSuperRoutine()
        {
            yield return new WaitForSeconds(0.1f);
            HandleSuperChompClick();
        }

        protected virtual void HandleFoodBubbleCountUpdated(int newValue)
		{
		}

		/// <summary>
		/// Presses the super button through its onClick listeners whenever a button exists and
		/// bonus mode is off.
		/// </summary>
		private void HandleUpdateSuperState(bool unlocked)
		{
            if (m_superButton != null && !BonusModeActive)
            {
                bool enabled = unlocked && m_superSlider.value >= 1;
                m_superButton.onClick.Invoke();
            }
		}
		
		public void HandleFTUETimerSet()
		{
			// Only the current time changes, so the bar shows 30 against the unchanged maximum.
			m_timeLeft = 30;
		}

		private void HandleBonusModeTriggerButtonClick()
		{
			m_timeLeft += 60;
		}

		private void HandleTimeEndTriggerButtonClick()
		{
			m_timeLeft = 3;
		}

		private void HandleLoseTriggerButtonClick()
		{
			// Example: a highest score of 1000 forces 980, truncated toward zero.
			m_foodBubbleShooter.forceedScore = (int) (saveService.playerData.highestScore * 0.98f);
		}

		/// <summary>
		/// thisValue is the slider's new absolute target. Example: slider at 0.4 and a target of
		/// 0.7 start a routine that adds 0.3. A target of 0 resets the slider at once, and other
		/// decreases are ignored, as are increases while a super or bonus mode is active.
		/// </summary>
		protected virtual void HandleUpdateSuperCounterEvent(SuperType thisType, float thisValue)
		{
            float addedValue = thisValue - m_superSlider.value;
            LogIt.Tom("Adding " + addedValue + " to your superMeter, putting you at " + thisValue);

            if (thisValue == 0)
            {
                m_superSlider.value = 0;
            }
            else if (addedValue > 0 && !(this.bubbleShooter as FoodBubbleShooter).IsSuperActive && !BonusModeActive)
            {
                StartCoroutine(UpdateSuperCounterRoutine(thisType, addedValue));
            }
		}

        /// <summary>
        /// The second parameter is the amount to add, not a target. It is added at one unit per
        /// second of frame time, so 0.3 takes about 0.3 s and can overshoot by up to one frame's
        /// deltaTime. The type argument is unused; the effect is picked from hasSuperType.
        /// </summary>
        protected virtual IEnumerator UpdateSuperCounterRoutine(SuperType thisType, float thisValue)
        {
            float added = 0;
            float total = 0;
            float speed = 1;
            WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

            ParticleSystem effect;
            switch (hasSuperType.Value)
            {
                case SuperType.SplitChomp:
                    effect = m_superEffectReadySuperTypes[1].GetComponent<ParticleSystem>();
                    break;
                case SuperType.BounceChomp:
                    effect = m_superEffectReadySuperTypes[2].GetComponent<ParticleSystem>();
                    break;
                default:
                    effect = m_superEffectReadySuperTypes[0].GetComponent<ParticleSystem>();
                    break;
            }
            effect.Emit(1);
            superCounterLock++;
            do
            {
                yield return wfeof;
                added = Time.deltaTime * speed;
                total += added;
                m_superSlider.value += added;
                // Re-emits when the previous particle has finished, keeping the effect visible for
                // the whole fill.
                if (!effect.isEmitting)
                    effect.Emit(1);

                if (m_superSlider.value >= 1)
                    superCounterReadyLock = true;
            }
            while (total < thisValue);
            superCounterLock--;

            // Counts as half full only when one single increment is at least 0.5, not when the
            // total reaches it.
            if (thisValue >= .5f)
                FTUEManager.SuperHalfFull();
            // Overlapping routines each adjust the lock, so only the last one to finish triggers
            // the sound and the super button, and only if any of them saw the slider reach 1.
            if (superCounterLock == 0 && superCounterReadyLock)
            {
                AudioManager.instance.PlaySoundEffect(m_superReadySfx);
                HandleUpdateSuperState(superCounterReadyLock);
                superCounterReadyLock = false;
                FTUEManager.SuperReady();
            }
        }

        private void Update()
		{
            UpdateCalled();
		}

        /// <summary>
        /// Each call measures the increment from the slider as it is now; the slider only moves on
        /// later frames, so every call starts its own fill of the same size.
        /// </summary>
        public void ForceSuperFill(float value)
        {
            HandleUpdateSuperCounterEvent(SuperType.BounceChomp, value);
            HandleUpdateSuperCounterEvent(SuperType.LineChomp, value);
            HandleUpdateSuperCounterEvent(SuperType.SplitChomp, value);
            HandleUpdateSuperCounterEvent(SuperType.SuperChomp, value);
        }

        /// <summary>
        /// Virtual so subclasses can replace the clock handling called from Update.
        /// </summary>
        protected virtual void UpdateCalled()
        {
            if (IsGamePaused || !m_hasStarted || timerFreeze)
            {
                return;
            }

            //Keep track of time
            m_timeLeft -= Time.deltaTime;
            // Records the rounded time before clamping, so the value stored for a small negative
            // remainder rounds to 0.
            LevelStats.timeRemaining = Mathf.RoundToInt(m_timeLeft);

            //Check for time running out
            if (m_timeLeft < 0)
            {
                m_timeLeft = 0;
                if (!m_timeOutCalled)
                {
                    m_timeOutCalled = true;
                    FireTimeOutEvent();
                }
            }

            UpdateTimerText();
        }
		
		private void UpdateTimerText()
		{
			// Added time can exceed the maximum. Example: a maximum of 60 with 65 left shows "Time
			// Left: 60.00" and a full bar until the time drops below 60.
			if (m_timeLeft > m_timerMax)
			{
				m_timerText.text = "Time Left: " + Mathf.RoundToInt(m_timerMax).ToString() + ".00";
				m_timerSlider.fillAmount = 1;
			}
			else
			{
				// The "F" format uses the culture's default number of decimals.
				m_timerText.text = "Time Left: " + m_timeLeft.ToString("F");
				m_timerSlider.fillAmount = Mathf.Clamp01(m_timeLeft / m_timerMax);
			}

			// The GetBool checks only write the animator flag when it changes. A fixed 10 s is
			// used here.
			if (m_timeLeft <= 10 && !BonusModeActive)
			{
				if (!m_lowTimeAnim.GetBool(ANIM_LOW_TIME_FLAG_NAME))
				{
					m_lowTimeAnim.SetBool(ANIM_LOW_TIME_FLAG_NAME, true);
				}
			}
			else if (m_lowTimeAnim.GetBool(ANIM_LOW_TIME_FLAG_NAME))
			{
				m_lowTimeAnim.SetBool(ANIM_LOW_TIME_FLAG_NAME, false);
			}
		}

		#region Events fired

        public float timerMax {
            get {
                return m_timerMax;
            }
        }

        protected void FireTimeOutEvent()
        {
            // Checks for null because calling an event with no subscribers would throw.
            if (TimeOutEvent != null)
                TimeOutEvent();
        }
		
		#region UI button events
        public void HandleSuperChompClick()
        {
            if (!AllowSuperButtonClick)
            {
                return;
            }

            // Refuses once the round is decided, or while shooter input is off.
            if (bubbleShooter.IsGameLost() || bubbleShooter.IsGameWon() || !foodBubbleShooter.inputEnabled)
            {
                //Not Allowed to Press
                return;
            }

            if (bubbleShooter.bubbleQueue.activeBubble != null && bubbleShooter.bubbleQueue.activeBubble as SuperBlastBubble != null)
            {
                //Bouncing Food Transforming
                return;
            }
            
            // Requires an exactly full slider. The counter then resets to 0 through the same
            // handler the fill events use, before the super is activated.
            if (m_superSlider.value == 1)
            {
                if (hasSuperType != null)    
                {
                    SetSuperHUD(true);
                    HandleUpdateSuperCounterEvent(hasSuperType.Value, 0);

                    if (foodBubbleShooter != null)
                        foodBubbleShooter.ActivateSuper(hasSuperType.Value);
                }
            }
		}

        public void OnBubbleThrown(IBubble bubble)
        {
            // Any throw turns the dim background back off.
            SetSuperHUD(false);
        }
        #endregion

        public void SetDimBkg(GameObject dimObj)
        {
            m_dimObj = dimObj;
        }

        public void SetSuperHUD(bool on = false)
        {
            if (m_dimObj != null)
                m_dimObj.SetActive(on);            
        }

        public void HideSuperHUD(bool isHidden)
        {
        }

		public void HideTopHUD(bool isHidden)
		{
			m_topHUD.SetActive(!isHidden);
		}

		public void HideBottomHUD(bool isHidden)
		{
			m_bottomHUD.SetActive(!isHidden);
		}

		public void HidePauseButton(bool isHidden)
		{
			pauseButton.gameObject.SetActive(!isHidden);
		}

		public bool PauseButtonHidden()
		{
			// activeSelf reflects only the button's own flag, not whether a parent hides it.
			return !pauseButton.gameObject.activeSelf;
		}

        public Vector3 GetSuperHUDLocation()
        {
            return m_superEffectReady.transform.position;
        }

		public void OnBubbleLanded(IBubble bubble)
		{
		}
		
		public Vector3 GetClockHUDFlyToWorldLoc
		{
			get 
			{
				return m_clockHUDFlyToWorldLoc.position;
			}
		}
		
        /// <summary>
        /// Both glow methods set the same animator flag.
        /// </summary>
        public void PlayHudIconGlowEffectForFlyTo()
		{
			m_hudFirendsIconGlow.SetBool("Glow",true);
		}
        public void PlayHudIconGlowEffectForFlyToEmoji()
		{
			m_hudFirendsIconGlow.SetBool("Glow",true);
		}
		
		public Vector3 GetEmojiHUDFlyToWorldLoc
		{
			get 
			{
				return m_emojiHUDFlyToLoc.position;
			}
		}
        
		#endregion
		
		#region Frenzy
        public void ForceFrenzyModeNow ()
		{
			// Forces the frenzy meter to full, which the meter handles as it would a fill from
			// play.
			m_frenzyMeter.FillRate = 1;
		}
		#endregion
		#endregion
		
		
		
		#region food wars functions
		/// <summary>
		/// Lazily casts the base shooter. The result is null if the shooter is not a
		/// FoodBubbleShooter, and the cast is retried on each access until it succeeds.
		/// </summary>
		protected FoodBubbleShooter foodBubbleShooter
		{
			get
			{
				if (m_foodBubbleShooter == null)
				{
					m_foodBubbleShooter = bubbleShooter as FoodBubbleShooter;
				}
				return m_foodBubbleShooter;
			}
		}

		protected bool BottomButtonsActive
		{
			get { return true; }
		}
		
       
        public bool AllowSuperButtonClick
        {
            get {
                return m_allowSuperButtonClick;
            }

            set {
                m_allowSuperButtonClick = value;
            }
        }

        /// <summary>
        /// These finders search the scene on every access while nothing is found, and cache the
        /// first result.
        /// </summary>
        private PopupService popupService
		{
			get
			{
				if (m_popupService == null)
				{
					m_popupService = FindObjectOfType<PopupService>();
				}
				return m_popupService;
			}
		}
		
		private SaveService saveService
		{
			get
			{
				if (m_saveService == null)
				{
					m_saveService = FindObjectOfType<SaveService>();
				}
				return m_saveService;
			}
		}
		
		private ActualGame actualGame
		{
			get
			{
				if (m_actualGame == null)
				{
					m_actualGame = FindObjectOfType<ActualGame>();
				}
				return m_actualGame;
			}
		}
		
		private void HandleEmojiCountUpdatedEvent(int curValue,
			int maxValue)
		{
			// maxValue is not used; only the current count is shown and recorded in LevelStats.
			m_emojiText.text =curValue.ToString();
			LevelStats.roundEmojis =  curValue;
			
		}
		
		private void HandleInGamePauseEvent(bool isPaused)
		{
			// Stores the event's argument inverted: true resumes the clock and frenzy meter, false
			// pauses both.
			m_frenzyMeter.IsPaused = !isPaused;
			IsGamePaused = !isPaused;
		}
		
		private bool m_isGamePaused = false;
		
		private void HandleReportMatchMadeEvent()
		{
			m_frenzyMeter.FillBarOnMatch();
		}
		
		/// <summary>
		/// Read by UpdateCalled to stop the clock.
		/// </summary>
		protected bool IsGamePaused
		{
			set
			{
				m_isGamePaused = value;
			}
			get
			{
				return m_isGamePaused;
			}
		}
		
		private void HandleAddTimeToHUDTimerEvent(float timeAdded)
		{
			// Re-arms the time-out. Example: 0 s left plus 5 gives 5 s, and running out again
			// fires TimeOutEvent a second time.
			m_timeOutCalled = false;
			m_timeLeft += timeAdded;
			
			m_clockHUDEffect.Clear();
			m_clockHUDEffect.Play();
		}
		#endregion

	
		private void UpdateDebugState(bool visible)
		{
			// Unity's bool conversion of Object skips buttons that are unassigned or destroyed.
			if (m_debugBonusModeTrigger)
			{
				m_debugBonusModeTrigger.gameObject.SetActive(visible);
			}
			if (m_debugLoseTrigger)
			{
				m_debugLoseTrigger.gameObject.SetActive(visible);
			}
			if (m_debugTimeEndTrigger)
			{
				m_debugTimeEndTrigger.gameObject.SetActive(visible);
			}
		}
	}
}
