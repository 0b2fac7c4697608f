/*
 * Runs a timed bubble-popping level on top of the base shooter. It counts food bubbles to decide
 * the win, charges a meter for each super type from popped and dropped coloured bubbles, and puts
 * super and rainbow bubbles into the launcher queue. It also scores pops with a per-throw combo
 * and a frenzy multiplier, and gathers rescued emoji bubbles for a rescue service. StartGame wires
 * the turn, queue-swap, HUD timeout and frenzy events and spawns the player's character, and Load
 * counts food already on the board. Each turn, StartTurnSequence resets per-turn state and
 * EndTurnSequence plays reactions and drops loose bubbles. On loss, LoseSequence may offer a
 * second chance, then turns bottom-row bubbles into bombs before the base lose sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class FoodBubbleShooter : QuameVio.BubbleShooter.PlaymakerBubbleShooter
    {
        /// <summary>
        /// Inspector pair of a prefab and a count. Init asks PoolManager.PreloadObjects to create
        /// that many pooled instances of the prefab before play starts.
        /// </summary>
        [Serializable]
        public class PreloadPlan
        {
            public UnityEngine.GameObject prefab;
            public int quantity;
        }
        public QuameVio.BubbleShooter.BaseBubble m_powerPelletBubble;
        public QuameVio.BubbleShooter.AudioDatabase m_audioDatabase;
        /// <summary>
        /// Assigned from outside. Most uses cast it to ActualGame and act only when the cast
        /// succeeds, so with any other game type the background, camera shake and second-chance
        /// features are skipped.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Game m_game;

        /// <summary>
        /// Exposed through PetsDropZone, whose setter is private, so only this class replaces it.
        /// </summary>
        [UnityEngine.SerializeField]
        private PacPetsDropZone m_petsDropZone;
        [UnityEngine.SerializeField]
        protected PacAnimBubbleShooterExtension m_pacAnimBubbleShooterExtension;
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_emojiHiFiveCharacterPrefab;
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_emojiGeneCharacterPrefab;
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_emojiJailBreakCharacterPrefab;
        /// <summary>
        /// Glow prefabs for blue, red and yellow charges. UpdateSuperBubbleCounter takes one from
        /// the pool and flies it toward a fixed point when such a bubble charges a meter; pink
        /// charges have no glow.
        /// </summary>
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_BubbleChargeBlue;
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_BubbleChargeRed;
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_BubbleChargeYellow;
        /// <summary>
        /// Instantiated, not pooled, at the position of each bomb placed during the bonus sweep in
        /// LoseSequence.
        /// </summary>
        [UnityEngine.SerializeField]
        protected UnityEngine.GameObject m_bombTransition;
        /// <summary>
        /// Source sets for the two charge sounds. HandleTurnStartEvent builds a new SequencialAudio
        /// from each set at every turn start, so the sound sequence starts again each turn.
        /// </summary>
        [UnityEngine.SerializeField]
        protected SequencialAudioSet m_chargeSFXSet;

        [UnityEngine.SerializeField]
        protected SequencialAudioSet m_chargeFlyToSFXSet;

        /// <summary>
        /// Null until the first turn starts. Played by UpdateSuperBubbleCounter when a pop or drop
        /// actually adds to a meter; m_chargeFlyToSFX plays earlier, as soon as a coloured bubble
        /// qualifies for a charged type.
        /// </summary>
        protected SequencialAudio m_chargeSFX;

        protected SequencialAudio m_chargeFlyToSFX;

        public QuameVio.BubbleShooter.BubbleShooterScrollIntroAnimation introScroll;

        private PacPopLevelData m_pacPopLevelData;

        /// <summary>
        /// Set true in SuperActiveAnimationFinished and false when the super is thrown.
        /// CheckSuperDirection keeps looping only while it stays true.
        /// </summary>
        private bool superDirectionCheck;

        #region Some things needed for playmakerbubble shooter
        /// <summary>
        /// Keyed by pachinko id, so repeated bounces on one pachinko add into a single floating
        /// score text. An entry is removed when its text raises AnimationEndEvent, and the next
        /// bounce there then spawns a new text.
        /// </summary>
        private Dictionary<int, QuameVio.BubbleShooter.IScoreTextEffect> m_scoreTextEffectDict = new Dictionary<int, QuameVio.BubbleShooter.IScoreTextEffect>();

        /// <summary>
        /// Filled by AddPreGameBooster. As a set, adding the same booster twice has no further
        /// effect.
        /// </summary>
        private HashSet<BoosterType.EditorBoosterTypesPreGame> m_activePregameBoosters = new HashSet<BoosterType.EditorBoosterTypesPreGame>();

        private List<UnityEngine.GameObject> m_groundPets = new List<UnityEngine.GameObject>();
        #endregion
        
        /// <summary>
        /// Reset in StartTurnSequence and set by OnBubblePopped. EndTurnSequence reads it to pick
        /// the MissedShot reaction.
        /// </summary>
        private bool m_haveBubblesPoppedThisTurn;

        // pregame boosters
        #region Hard coded data related to pre game boosters
        private const int SUPER_CHOMP_ID = 46;

        /// <summary>
        /// Bubble type ids passed to bubbleQueue.InsertBubbleInQueue: ActivateSuper inserts one per
        /// super type, and AddRainbowBooster inserts RAINBOW_BUBBLE.
        /// IsRainbowBoosterFromRainbowPellet also compares the active bubble's type with
        /// RAINBOW_BUBBLE.
        /// </summary>
        private const int SPLIT_CHOMP_ID = 58;

        private const int BOUNCE_CHOMP_ID = 64;

        private const int LINE_CHOMP_ID = 9;

        private const int CHAMP_MODE_POWER_PELLET_ID = 60;

        private const int RAINBOW_BUBBLE = 68;

        private const int SUPER_BLAST_BUBBLE = 69;

        private const int AIM_LINE_THROWS = 3;

        /// <summary>
        /// Once AwardScoreBooster sets this, CalculateScore multiplies every pop and drop score by
        /// GamePlayConsts.BASE_SCORE_BOOSTER_MULTIPLIER.
        /// </summary>
        private bool m_scoreBoosterEnabled;
        #endregion

        private int numberOfGroundPetsCreated;

        private int groundPetIndex;

        /// <summary>
        /// Pops counted since the last throw. OnBubbleThrown zeroes it, and CalculateScore raises
        /// it before choosing the POP_SCORES entry for a pop.
        /// </summary>
        private int m_combo;

        /// <summary>
        /// Two pairs of food counters. FoodCount and FoodCountMax are counted at Load and reported
        /// through events. The segment pair counts food added to the board later, and only the
        /// segment pair decides IsGameWon.
        /// </summary>
        private int m_foodCountSegment;

        private int m_foodCountMaxSegment;

        private int m_foodCount;

        private int m_foodCountMax;

        /// <summary>
        /// Read through IsBonusModeEnabled, which always reports false in a level-editor game
        /// whatever this field holds.
        /// </summary>
        private bool m_isBonusModeEnabled;

        /// <summary>
        /// EndTurnSequence needs two or more pops in a turn before it plays the BubblePopped
        /// reaction and raises ReportMatchMadeEvent.
        /// </summary>
        private int m_bubblesPoppedThisTurn;

        /// <summary>
        /// Counted up in HandleTurnStartEvent. At 0 it grants the three first-turn rainbow
        /// attempts, and reaching 2 raises TutorialSecondTurnStartedEvent.
        /// </summary>
        private int m_numberOfTurns;

        /// <summary>
        /// Cleared in OnBubbleThrown when a rainbow bubble is thrown while it is set.
        /// </summary>
        private bool m_rainbowBubbleFromSecondChance;
        
        /// <summary>
        /// Number of rainbow bubbles AddRainbowBooster has inserted this game. Insertion stops once
        /// it reaches the A/B value BoosterAmountRainbowQueue.
        /// </summary>
        private int m_rainbowBoosterTracker;

        private bool m_rainbowQueueFirstBubbleReplaced;

        /// <summary>
        /// Static, so it is shared by every shooter instance. While it is true, AddFoodIfFood and
        /// RemoveFoodIfFood return before touching any counter, so bubbles swapped in or out leave
        /// the food totals unchanged.
        /// </summary>
        public static bool ReplacingBubbles = false;

        /// <summary>
        /// Backing state for IsSuperActive. Assign through the property so the HUD, the launcher
        /// and the activation and deactivation hooks stay in step.
        /// </summary>
        private bool m_superActive;

        private SuperType m_superActiveType;
        
        private GameType m_curGameMode;

        /// <summary>
        /// Stores bubbleQueue.bubblesGenerated when a bubble lands. The getter reports one less
        /// than the stored value.
        /// </summary>
        private int m_bubblesThrownForAnalytics;

        private int m_bubblesRemainingForAnalytics;

        /// <summary>
        /// Incremented in OnBubbleThrown when the bubble at the front of the queue is a super.
        /// </summary>
        private int m_supersUsed;

        /// <summary>
        /// Score captured when frenzy turns on, so the frenzy-off handler can report only the
        /// points earned during frenzy.
        /// </summary>
        private int m_frenzyStartScore;

        protected UnityEngine.GameObject m_emojiCharacterObject;

        protected EmojiCharacterSpineAnimController m_emojiCharacter;

        /// <summary>
        /// Number of pooled copies Init creates for each score text prefab.
        /// </summary>
        private int numOfScoreTextObjectToPreload = 40;

        /// <summary>
        /// Set by the first PacColoredBubble added to the board, whose pop effect is then pooled
        /// numOfPopEffectsToPreload times. Later coloured bubbles skip this step.
        /// </summary>
        protected bool popEffectsArePreloaded;

        protected bool m_haveGhostsPoppedThisTurn;

        protected const int HIDE_BUBBLES_LAYER = 666;

        private const int BOMB_BUBBLE_TYPE = 79;

        /// <summary>
        /// Set when a clock bubble pops or drops, and reset at turn start. EndTurnSequence uses it
        /// to choose the TimeExtended reaction.
        /// </summary>
        private bool m_poppedClockThisTurn;

        /// <summary>
        /// Reset in StartGame and set when the second-chance popup opens, so the offer appears at
        /// most once per game.
        /// </summary>
        private bool m_secondChanceUsed;

        /// <summary>
        /// LoseSequence sets this true and may then replace it with the popup's answer. LoseRoutine
        /// calls ForceGameover only if it is still true.
        /// </summary>
        private bool m_readyToLose;

        /// <summary>
        /// -1 means no queue slot is recorded. OnBubbleLandedOnBoard resets the rainbow index, and
        /// OnBubbleThrown resets the super-blast index.
        /// </summary>
        private int m_replacedForRainbowBubble = -1;

        private int m_replacedForSuperBlastBubble = -1;

        private QuameVio.BubbleShooter.BubbleColorMask m_replacedBubbleColor = QuameVio.BubbleShooter.BubbleColorMask.blue;

        /// <summary>
        /// Set true at turn end and false at turn start. DoubleCheckScroll forces a board scroll
        /// only if no new turn began within its one-second wait.
        /// </summary>
        private bool doubleCheckScroll;

        private bool m_frenzyModeActive;

        /// <summary>
        /// 0 means the multiplier has not been computed yet. StartGame resets it to 0, so
        /// FrenzyModeMultiplier recomputes it from the current save data.
        /// </summary>
        private float m_frenzyModeMultiplier;

        /// <summary>
        /// -1 means no looping super sound is tracked. OnDisable stops any tracked sound and puts
        /// the sentinel back.
        /// </summary>
        private int superLoopSFXID = -1;

        protected Dictionary<int, int> m_editorOnlyBoosterQuantity = new Dictionary<int, int>();

        /// <summary>
        /// Analytics tallies keyed by booster type id, for boosters bought and boosters used.
        /// TotalBoostersUsed sums the used counts.
        /// </summary>
        protected Dictionary<int, int> m_purchasedBoosters = new Dictionary<int, int>();

        protected Dictionary<int, int> m_usedBoosters = new Dictionary<int, int>();

        /// <summary>
        /// Fill rate per super type. A missing entry or 0 means that type is not charged on this
        /// level. For coloured bubbles the rate also cancels out of the value added to the meter,
        /// as traced in UpdateSuperBubbleCounter.
        /// </summary>
        protected Dictionary<SuperType, float> m_superFillRate = new Dictionary<SuperType, float>();
        
        /// <summary>
        /// Meter value per super type, always kept between 0 and 1 by CheckSuperCurrentLimit.
        /// </summary>
        protected Dictionary<SuperType, float> m_currentSuperValues = new Dictionary<SuperType, float>();

        /// <summary>
        /// Per-turn flag for each super type, recording whether it scored. StartTurnSequence sets
        /// every present key back to false.
        /// </summary>
        protected Dictionary<SuperType, bool> m_didScoreThisTurn = new Dictionary<SuperType, bool>();

        protected int numOfPopEffectsToPreload = 40;

        /// <summary>
        /// Emoji data taken from each popped EmojiBubble. It is handed to the rescue service and
        /// cleared on a win or a forced tally, and its count is EmojiSaved.
        /// </summary>
        private List<EmojiBaseData> m_savedEmojis = new List<EmojiBaseData>();

        /// <summary>
        /// Number of emoji bubbles set up on the board, raised once per emoji bubble in
        /// SetupEmojiBubble.
        /// </summary>
        private int m_emojiMax;

        /// <summary>
        /// Filled on first read of blitzService and reused after that.
        /// </summary>
        private EmojiBlitzService m_blitzService;

        /// <summary>
        /// Inspector list that Init walks to pool each prefab with its quantity.
        /// </summary>
        public List<PreloadPlan> preloadedPlan = new List<PreloadPlan>();
        
        /// <summary>
        /// The food count events fire from the FoodCount and FoodCountMax setters with the new
        /// value, whether or not the value changed.
        /// </summary>
        public event Action<int> FoodBubbleCountUpdatedEvent;
        public event Action<int> FoodBubbleMaxCountUpdatedEvent;
        public event Action<SuperType, float> UpdateSuperCounterEvent;
        public event Action<bool> UpdateSuperButtonState;
        public event Action PacManShowIntroPopupEvent;
        public event Action RequestCameraShakeEvent;
        public event Action ReportMatchMadeEvent;
        public event Action TutorialStartLevelEvent;
        public event Action<SuperType> TutorialSuperActivateClickEvent;
        public event Action<SuperType> TutorialSuperActivatedEvent;
        public event Action TutorialBubbleThrownEvent;
        public event Action<int> TutorialBoosterActiveEvent;
        public event Action TutorialResetUserIdleEvent;
        public event Action TutorialSecondTurnStartedEvent;
        /// <summary>
        /// Carries the saved count first and the maximum second.
        /// </summary>
        public event Action<int, int> EmojiCountUpdatedEvent;
        public event Action<float> AddTimeToHUDTimerEvent;

        /// <summary>
        /// StartGame subscribes to this HUD's timeout and frenzy events without a null check, so it
        /// must be assigned before StartGame runs.
        /// </summary>
        public GameplayHUDCommon HudInstance { get; set; }

        public UnityEngine.Camera GameCamera { get; set; }

        public UnityEngine.Camera UICamera { get; set; }

        public PacPetsDropZone PetsDropZone
        {
            get
            {
                return this.m_petsDropZone;
            }
            private set
            {
                this.m_petsDropZone = value;
            }
        }

        // added event
        public event Action<bool> BubbleInutChangedEvent
        {
            // Handlers are stored on the launcher's own event, not on this object, so they stay
            // attached to whichever launcher pacBubbleLauncher returned when they subscribed.
            add
            {
                pacBubbleLauncher.BubbleInutChangedEvent += value;
            }
            remove
            {
                pacBubbleLauncher.BubbleInutChangedEvent -= value;
            }
        }

        public PacPopLevelData PacPopLevelData
        {
            get
            {
                return this.m_pacPopLevelData;
            }
            protected set
            {
                this.m_pacPopLevelData = value;
            }
        }

        public SaveService SaveService { get; set; }

        /// <summary>
        /// An as-cast of the base launcher, so it is null when that launcher is not a
        /// PacBubbleLauncher. Much of this class dereferences it directly.
        /// </summary>
        public PacBubbleLauncher pacBubbleLauncher
        {
            get
            {
                return this.bubbleLauncher as PacBubbleLauncher;
            }
        }

        /// <summary>
        /// Hook for subclasses, called by the IsSuperActive setter before the HUD and launcher are
        /// updated.
        /// </summary>
        protected virtual void SuperActiveStateUpdated(bool newState)
        {
        }

        protected void DispatchUpdateSuperButtonState(bool unlocked)
        {
            if (null != this.UpdateSuperButtonState)
            {
                this.UpdateSuperButtonState(unlocked);
            }
        }

        /// <summary>
        /// A getter with side effects. The front queue bubble counts as a super when it is neither
        /// a ColoredBubble nor a RainbowBubble, and IsSuperActive is set to match only when it
        /// differs. For example, once ActivateSuper puts a super at index 0, the next read
        /// activates it, and once a coloured bubble is in front again the next read deactivates it.
        /// An empty queue reads as false.
        /// </summary>
        public bool IsSuperNext
        {
            get
            {
                if (this.bubbleQueue.bubbles.Length > 0 && this.bubbleQueue.bubbles[0] as QuameVio.BubbleShooter.ColoredBubble == null && this.bubbleQueue.bubbles[0] as QuameVio.BubbleShooter.RainbowBubble == null)
                {
                    if (!this.m_superActive)
                    {
                        this.IsSuperActive = true;
                    }
                    return true;
                }
                else
                {
                    if (this.m_superActive)
                    {
                        this.IsSuperActive = false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Applies the same test to the launcher's last shot. Both casts of a null lastBubbleShot
        /// give null, so before any shot this reads as true.
        /// </summary>
        private bool IsSuperShot
        {
            get
            {
                if (this.pacBubbleLauncher.lastBubbleShot as QuameVio.BubbleShooter.ColoredBubble == null && this.pacBubbleLauncher.lastBubbleShot as QuameVio.BubbleShooter.RainbowBubble == null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// On a change to false, it disables the super aim line and runs SuperDeactivated. On a
        /// change to true, it counts a fill in LevelStats and hands SuperActiveType to the
        /// launcher. SuperActiveType must therefore be set before assigning true, as ActivateSuper
        /// does.
        /// </summary>
        public bool IsSuperActive
        {
            get
            {
                return this.m_superActive;
            }
            protected set
            {
                bool wasActiveBeforeUpdate = this.m_superActive;
                this.m_superActive = value;
                this.SuperActiveStateUpdated(this.m_superActive);
                if (null != this.HudInstance)
                {
                    this.HudInstance.SetSuperHUD(this.m_superActive);
                }
                if (!this.m_superActive)
                {
                    this.pacBubbleLauncher.DisableSuperAimLine();
                    // The second argument is true only on a real change, so SuperDeactivated
                    // counts a used super once even though both StartTurnSequence and
                    // EndTurnSequence may assign false.
                    this.SuperDeactivated(this.SuperActiveType, wasActiveBeforeUpdate != this.m_superActive);
                }
                else
                {
                    // Only a change from inactive to active adds to superFillAmount; assigning
                    // true again does not.
                    if (wasActiveBeforeUpdate != this.m_superActive)
                    {
                        LevelStats.superFillAmount++;
                    }
                    this.pacBubbleLauncher.SetActiveSuper(this.SuperActiveType);
                    if (this.m_game as ActualGame)
                    {
                        (this.m_game as ActualGame).TurnBkgOn();
                    }
                }
                this.pacBubbleLauncher.ForceTurnBlue(this.m_superActive);
            }
        }

        public SuperType SuperActiveType
        {
            get
            {
                return this.m_superActiveType;
            }
            protected set
            {
                this.m_superActiveType = value;
            }
        }

        /// <summary>
        /// The setter keeps the maximum at least as large as the current value. For example, with a
        /// maximum of 3, setting 5 also makes the maximum 5.
        /// </summary>
        public int FoodCountSegment
        {
            get
            {
                return this.m_foodCountSegment;
            }
            protected set
            {
                this.m_foodCountSegment = value;
                if (this.m_foodCountSegment > this.FoodCountMaxSegment)
                {
                    this.FoodCountMaxSegment = this.m_foodCountSegment;
                }
            }
        }

        public int FoodCountMaxSegment
        {
            get
            {
                return this.m_foodCountMaxSegment;
            }
            protected set
            {
                this.m_foodCountMaxSegment = value;
            }
        }

        /// <summary>
        /// Every assignment raises FoodBubbleCountUpdatedEvent, including the decrements from
        /// RemoveFoodIfFood.
        /// </summary>
        public int FoodCount
        {
            get
            {
                return this.m_foodCount;
            }
            protected set
            {
                this.m_foodCount = value;
                if (null != this.FoodBubbleCountUpdatedEvent)
                {
                    this.FoodBubbleCountUpdatedEvent(this.m_foodCount);
                }
            }
        }

        public int FoodCountMax
        {
            get
            {
                return this.m_foodCountMax;
            }
            protected set
            {
                this.m_foodCountMax = value;
                if (null != this.FoodBubbleMaxCountUpdatedEvent)
                {
                    this.FoodBubbleMaxCountUpdatedEvent(this.m_foodCountMax);
                }
            }
        }

        /// <summary>
        /// A level-editor game always reports bonus mode off, whatever the stored flag holds.
        /// </summary>
        public bool IsBonusModeEnabled
        {
            get
            {
                if (IsLevelEditorGame)
                {
                    return false;
                }
                return this.m_isBonusModeEnabled;
            }
            set
            {
                this.m_isBonusModeEnabled = value;
            }
        }

        public GameType CurGameMode
        {
            get
            {
                return m_curGameMode;
            }
            set
            {
                m_curGameMode = value;
            }
        }

        protected int combo
        {
            get
            {
                return m_combo;
            }
            set
            {
                m_combo = value;
            }
        }

        public int RainbowPreGameBoosterTracker
        {
            get
            {
                return this.m_rainbowBoosterTracker;
            }
        }

        public bool BubblesCanBeThrown
        {
            get
            {
                return this.pacBubbleLauncher.BubblesCanBeThrown;
            }
            set
            {
                this.pacBubbleLauncher.BubblesCanBeThrown = value;
            }
        }

        private int ReplacedForRainbowBubble
        {
            get
            {
                return this.m_replacedForRainbowBubble;
            }
            set
            {
                this.m_replacedForRainbowBubble = value;
            }
        }

        private int ReplacedForSuperBlastBubble
        {
            get
            {
                return this.m_replacedForSuperBlastBubble;
            }
            set
            {
                this.m_replacedForSuperBlastBubble = value;
            }
        }

        private QuameVio.BubbleShooter.BubbleColorMask ReplacedBubbleColor
        {
            get
            {
                return this.m_replacedBubbleColor;
            }
            set
            {
                this.m_replacedBubbleColor = value;
            }
        }

        /// <summary>
        /// Returns one less than the stored value. For example, 12 generated bubbles report 11.
        /// </summary>
        public int BubblesThrownForAnalytics
        {
            get
            {
                return this.m_bubblesThrownForAnalytics - 1;
            }
            protected set
            {
                this.m_bubblesThrownForAnalytics = value;
            }
        }

        public int BubblesRemainingForAnalytics
        {
            get
            {
                return this.m_bubblesRemainingForAnalytics;
            }
            protected set
            {
                this.m_bubblesRemainingForAnalytics = value;
            }
        }

        public int SupersUsed
        {
            get
            {
                return this.m_supersUsed;
            }
            protected set
            {
                this.m_supersUsed = value;
            }
        }

        /// <summary>
        /// Call order matters: the base starts first, then input is held off, then the character is
        /// spawned and initialised before any event that could play an animation is wired.
        /// </summary>
        public override void StartGame()
        {
            base.StartGame();

            m_secondChanceUsed = false;
            m_frenzyModeMultiplier = 0f;

            // make sure input is disabled initially by a level script
            inputEnabled = false;

            pacBubbleLauncher.GameCamera = GameCamera;
            // Score from bounces off pachinko pieces comes back through OnBubbleBounce.
            pacBubbleLauncher.bounceActionFromShooter += OnBubbleBounce;


            m_numberOfTurns = 0;
            // OnDisable removes these with new delegates. C# delegate equality compares target and
            // method, so that removal matches the subscriptions made here.
            this.TurnStartEvent += new System.Action(this.HandleTurnStartEvent);
            this.TurnEndEvent += new System.Action(this.HandleTurnEndEvent);

            // Only these three characters have a prefab. The lines below need one of them to have
            // been instantiated.
            switch (SaveService.playerData.activeCharacter)
            {
                case CharacterEnum.HIFIVE:
                    m_emojiCharacterObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_emojiHiFiveCharacterPrefab);
                    break;
                case CharacterEnum.GENE:
                    m_emojiCharacterObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_emojiGeneCharacterPrefab);
                    break;
                case CharacterEnum.JAILBREAK:
                    m_emojiCharacterObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_emojiJailBreakCharacterPrefab);
                    break;
            }

            this.m_emojiCharacterObject.transform.SetParent(this.pacBubbleLauncher.EmojiCharacterPlacement);
            this.m_emojiCharacterObject.transform.position = new UnityEngine.Vector3(0f, 0f, -1f);
            // Setting localPosition after position overrides it, so the character ends 5 units
            // above the placement point of its new parent.
            this.m_emojiCharacterObject.transform.localPosition = new UnityEngine.Vector3(0f, 5f, -1f);
            this.m_emojiCharacterObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);

            // Draws the character on the BubbleQueueBack sorting layer at order 0.
            QuameVio.BubbleShooter.SortingLayer sortingLayer = this.m_emojiCharacterObject.gameObject.AddComponent<QuameVio.BubbleShooter.SortingLayer>();
            sortingLayer.sortingLayerName = "BubbleQueueBack";
            sortingLayer.sortingOrder = 0;

            // Init must run before any PlayAnimation call on the character, and several handlers
            // wired below call it.
            this.m_emojiCharacter = this.m_emojiCharacterObject.GetComponent<EmojiCharacterSpineAnimController>();
            this.m_emojiCharacter.Init(this.pacBubbleLauncher);

            if (null != EmojiCountUpdatedEvent)
            {
                this.EmojiCountUpdatedEvent(this.EmojiSaved, this.EmojiMax);
            }

            this.SecondChanceEvent += new System.Action(this.PlaySecondChanceAnimation);
            // Every queue swap reads IsSuperNext through CheckSuperOrder, so swapping a super into
            // or out of the front slot switches the super state.
            this.bubbleQueue.BubbleSwapEvent += new System.Action(this.CheckSuperOrder);

            this.HudInstance.TimeOutEvent += new System.Action(this.HandleTimeOutEvent);

            this.HudInstance.FrenzyModeTriggeredOnEvent += new System.Action(this.HandleFrenzyModeTriggeredOnEvent);
            this.HudInstance.FrenzyModeTriggeredOffEvent += new System.Action(this.HandleFrenzyModeTriggeredOffEvent);
        }

        /// <summary>
        /// Throwing is stopped before Lose so that no shot can land while the lose sequence runs.
        /// </summary>
        private void HandleTimeOutEvent()
        {
            this.BubblesCanBeThrown = false;
            this.Lose();
        }

        /// <summary>
        /// Records the score at frenzy start, notifies the mission service, then sets
        /// FrenzyModeActive, which switches on the frenzy background.
        /// </summary>
        private void HandleFrenzyModeTriggeredOnEvent()
        {
            m_frenzyStartScore = this.score;
            MissionService.instance.EnterFrenzy();
            this.FrenzyModeActive = true;
        }

        /// <summary>
        /// Reports only the points earned during frenzy. For example, a frenzy that began at 1200
        /// and ends at 2000 reports 800.
        /// </summary>
        private void HandleFrenzyModeTriggeredOffEvent()
        {
            MissionService.instance.ScoreFrenzyPoints(this.score - m_frenzyStartScore);
            this.FrenzyModeActive = false;
        }

        private void PlaySecondChanceAnimation()
        {
            this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.SecondChance);
        }

        /// <summary>
        /// Read only for the side effect of IsSuperNext, which syncs IsSuperActive with the front
        /// of the queue; the returned value is discarded.
        /// </summary>
        public void CheckSuperOrder()
        {
            bool altered = this.IsSuperNext;
        }

        /// <summary>
        /// Plays the launcher intro, then raises PacManShowIntroPopupEvent two seconds later from a
        /// coroutine.
        /// </summary>
        public virtual void ShowIntroPopup()
        {
            this.pacBubbleLauncher.PlayIntro();
            base.StartCoroutine(this.WaitThenShowPopup());
        }

        private IEnumerator WaitThenShowPopup()
        {
            yield return new UnityEngine.WaitForSeconds(2f);
            this.DispatchPacManShowIntroPopupEvent();
        }

        protected void DispatchPacManShowIntroPopupEvent()
        {
            if (null != PacManShowIntroPopupEvent)
            {
                PacManShowIntroPopupEvent();
            }
        }

        public void IntroPopupClosed()
        {
            this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.Intro);
        }

        /// <summary>
        /// Routes the end of the HUD countdown into PacAnimDoneCallBack, which is what first lets
        /// bubbles be thrown.
        /// </summary>
        public void HudCountDownDone()
        {
            this.PacAnimDoneCallBack(PacManAnimStates.Idle);
        }

        // pregame booster UI banner setup
        public void SetupPregameBoosters()
        {
            if (this.m_game as ActualGame != null)
            {
                ActualGame actualGame = this.m_game as ActualGame;
                actualGame.SetPreGameBoosterBanner();
            }
        }

        /// <summary>
        /// Allows throwing, starts the tutorial, and with an ActualGame registers the board, the
        /// launcher and every UI Text under the launcher with the camera shake.
        /// </summary>
        private void PacAnimDoneCallBack(PacManAnimStates state)
        {
            this.pacBubbleLauncher.AllowBubblesToBeThrown();
            if (null != this.TutorialStartLevelEvent)
            {
                this.TutorialStartLevelEvent();
            }

            // camera shake controls
            if (this.m_game as ActualGame != null)
            {
                ActualGame actualGame = this.m_game as ActualGame;
                actualGame.AddToCameraShake(this.board.transform, false);
                actualGame.AddToCameraShake(this.bubbleLauncher.transform, false);
                // Picks up the launcher's counter texts so they shake along with the launcher.
                UnityEngine.UI.Text[] shooterCounter = this.bubbleLauncher.gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();
                if (shooterCounter.Length > 0)
                {
                    for (int i = 0; i < shooterCounter.Length; i++)
                    {
                        actualGame.AddToCameraShake(shooterCounter[i].transform, false);
                    }
                }
            }
        }

        /// <summary>
        /// Stops any tracked super loop sound and unhooks the turn handlers that StartGame
        /// subscribed.
        /// </summary>
        public void OnDisable()
        {
            if (superLoopSFXID >= 0)
            {
                AudioManager.instance.StopSoundEffect(superLoopSFXID);
                superLoopSFXID = -1;
            }
            this.TurnStartEvent -= new System.Action(this.HandleTurnStartEvent);
            this.TurnEndEvent -= new System.Action(this.HandleTurnEndEvent);
        }

        /// <summary>
        /// A level counts as won only after some segment food has been counted and the segment
        /// count has reached zero or below. For example, maximum 4 with current 0 is won, while
        /// maximum 0 is never won by this test.
        /// </summary>
        public override bool IsGameWon()
        {
            return this.FoodCountMaxSegment > 0 && this.FoodCountSegment <= 0;
        }

        /// <summary>
        /// The game is lost once the queue's bubbleCount reaches zero or less.
        /// </summary>
        public override bool IsGameLost()
        {
            return this.bubbleQueue.bubbleCount <= 0;
        }

        /// <summary>
        /// After the base Init, pools each score text prefab and each preload plan entry so that
        /// first use does not instantiate.
        /// </summary>
        public override void Init()
        {
            base.Init();
            for (int i = 0; i < this.ScoreTextPrefabs.Count; i++)
            {
                QuameVio.BubbleShooter.PoolManager.PreloadObjects(this.ScoreTextPrefabs[i], this.numOfScoreTextObjectToPreload);
            }
            for (int j = 0; j < this.preloadedPlan.Count; j++)
            {
                QuameVio.BubbleShooter.PoolManager.PreloadObjects(this.preloadedPlan[j].prefab, this.preloadedPlan[j].quantity);
            }
        }

        /// <summary>
        /// Order: base load, then the super setup hook, then the level data cast, then a scan of
        /// every board cell. Food found here goes to FoodCount and FoodCountMax. Super modifier
        /// bubbles get the level's active super, which reads the fill rates, so SetSuperFillRate
        /// must already have run.
        /// </summary>
        public override void Load(QuameVio.BubbleShooter.ILevelData levelData)
        {
            base.Load(levelData);
            this.SetupSuperValues(levelData);
            this.PacPopLevelData = levelData as PacPopLevelData;
            // Empty cells pass through safely, because both helpers start with an as-cast that
            // yields null.
            foreach (QuameVio.BubbleShooter.IBubble bubble in this.board.cells)
            {
                this.AddFoodIfFood(bubble, true);
                this.SetupLaternDrainAndFill(bubble);
            }
        }

        /// <summary>
        /// Resets the scroll check, tops up rainbow boosters, counts the turn and rebuilds the
        /// charge sounds.
        /// </summary>
        private void HandleTurnStartEvent()
        {
            this.doubleCheckScroll = false;
            if (m_numberOfTurns == 0)
            {
                // awards rainbows on the first turn
                AddRainbowBooster(0);
                AddRainbowBooster(0);
                AddRainbowBooster(0);
            }

            //adds rainbow to bubble queue for second
            if (this.bubbleQueue.bubbleCount > 2 && this.bubbleQueue.bubbles[2] as QuameVio.BubbleShooter.RainbowBubble == null && this.bubbleQueue.bubbles[2] as PacColoredBubble == null)
            {
                // Each AddRainbowBooster call inserts only while the RainbowPellet booster is
                // active and the tracker is below the A/B cap. For example, with a cap of 5, turn
                // one inserts three at the front plus one here, turn two inserts the fifth, and
                // later turns insert none.
                AddRainbowBooster(3);
            }
            else
            {
                AddRainbowBooster(2);
            }

            // Incremented after the first-turn check, so the first turn sees 0 and the second turn
            // start sees 2.
            m_numberOfTurns++;
            if (m_numberOfTurns == 2 && null != TutorialSecondTurnStartedEvent)
            {
                TutorialSecondTurnStartedEvent();
            }
            m_poppedClockThisTurn = false;

            // New SequencialAudio objects each turn restart the charge sound sequences from the
            // start of their sets.
            if(m_chargeSFXSet != null)
            {
                m_chargeSFX = new SequencialAudio(m_chargeSFXSet.set);
            }

            if (m_chargeFlyToSFXSet != null)
            {
                m_chargeFlyToSFX = new SequencialAudio(m_chargeFlyToSFXSet.set);
            }
        }

        /// <summary>
        /// Marks that a scroll check is pending; HandleTurnStartEvent clears the mark if the next
        /// turn begins first.
        /// </summary>
        private void HandleTurnEndEvent()
        {
            this.doubleCheckScroll = true;
            base.StartCoroutine(this.DoubleCheckScroll());
        }

        /// <summary>
        /// After one second, if no turn has started, sends the ForceBoardScroll event to the
        /// PlayMakerFSM on this object.
        /// </summary>
        private IEnumerator DoubleCheckScroll()
        {
            yield return new UnityEngine.WaitForSeconds(1f);
            if (this.doubleCheckScroll)
            {
                base.GetComponent<PlayMakerFSM>().SendEvent("ForceBoardScroll");
            }
            yield break;
        }

        protected void HandleTutorialIdleEvent()
        {
            if (null != this.TutorialResetUserIdleEvent)
            {
                this.TutorialResetUserIdleEvent();
            }
        }

        /// <summary>
        /// StartCoroutine runs WinSequence up to its first yield straight away. That first part
        /// already hands saved emojis to the rescue service and clears the list, so the check below
        /// normally finds it empty.
        /// </summary>
        public void ForceTriggerWinSequence()
        {
            base.StartCoroutine(WinSequence());
            if (m_savedEmojis.Count > 0)
            {
                Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().CollectEmojis(m_savedEmojis);
                m_savedEmojis.Clear();
            }
        }

        /// <summary>
        /// Sends any saved emojis to the rescue service and clears the list without ending the
        /// level.
        /// </summary>
        public void ForceEmojiTally() 
        {
            if (m_savedEmojis.Count > 0)
            {
                Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().CollectEmojis(m_savedEmojis);
                m_savedEmojis.Clear();
            }
        }

        /// <summary>
        /// Refreshes colour-blind art on coloured and blinky bubbles on the board, and on coloured
        /// bubbles in the queue.
        /// </summary>
        public virtual void UpdateColorBlindMode()
        {
            if (this.board.cells.Length > 0)
            {
                foreach (QuameVio.BubbleShooter.IBubble cell in this.board.cells)
                {
                    if (cell != null)
                    {
                        QuameVio.BubbleShooter.ColoredBubble coloredBubble = cell as QuameVio.BubbleShooter.ColoredBubble;
                        if (coloredBubble != null)
                        {
                            coloredBubble.SetBubbleArtForColorBlindMode();
                        }

                        QuameVio.BubbleShooter.BlinkyBubble blinkyBubble = cell as QuameVio.BubbleShooter.BlinkyBubble;
                        if (blinkyBubble != null)
                        {
                            blinkyBubble.SetBubbleArtForColorBlindMode();
                        }

                    }
                }
            }

            // The queue is walked in the same way as the board, with empty slots skipped.
            if (bubbleLauncher.bubbleQueue.bubbles.Length > 0)
            {
                foreach (QuameVio.BubbleShooter.IBubble queuedBubble in bubbleLauncher.bubbleQueue.bubbles)
                {
                    if (queuedBubble != null)
                    {
                        QuameVio.BubbleShooter.ColoredBubble coloredBubbleInQueue = queuedBubble as QuameVio.BubbleShooter.ColoredBubble;
                        if (coloredBubbleInQueue != null)
                        {
                            coloredBubbleInQueue.SetBubbleArtForColorBlindMode();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flushes saved emojis, plays the win animation, completes the pachinko, disables input,
        /// runs the base win sequence, then waits until no bubbles are still dropping.
        /// </summary>
        protected override System.Collections.IEnumerator WinSequence()
        {
            if (m_savedEmojis.Count > 0)
            {
                Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().CollectEmojis(m_savedEmojis);
                m_savedEmojis.Clear();
            }
            m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.Win);
            this.pacBubbleLauncher.TriggerPachinkoComplete();
            this.inputEnabled = false;
            yield return base.WinSequence();
            // Waits one frame at a time until the board reports that no bubbles are dropping.
            while (this.areBubblesDropping)
            {
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Runs this class's LoseSequence to completion, then ends the game only if m_readyToLose
        /// survived the second-chance popup.
        /// </summary>
        protected override System.Collections.IEnumerator LoseRoutine()
        {
            yield return base.StartCoroutine(this.LoseSequence());
            if (m_readyToLose)
            {
                this.ForceGameover();
            }
            yield break;
        }

        /// <summary>
        /// May offer a second chance. Otherwise, or after the popup, it plays the bonus sweep:
        /// bombs placed over the lowest rows, then repeated drops of loose bubbles before the base
        /// lose sequence.
        /// </summary>
        protected override System.Collections.IEnumerator LoseSequence()
        {
            this.bubbleLauncher.ClearAimLine();
            this.m_readyToLose = true;
            // A positive forced score replaces the live score before the high-score comparison
            // below.
            if (this.forceedScore > 0)
            {
                this.score = this.forceedScore;
            }
            // The offer is shown only once, only with an ActualGame, and only for a score below
            // the best score but above best times the A/B RoundExtendThreshold. For example, a
            // best of 10000 and a threshold of 0.8 offer it for scores 8001 to 9999.
            if (this.m_secondChanceUsed == false && this.m_game as ActualGame && this.score < SaveService.Instance.playerData.highestScore && this.score > 
                (SaveService.Instance.playerData.highestScore * ArBTestingService.GetFloat(ArBTestingService.DataPoint.RoundExtendThreshold)))
            {
                m_secondChanceUsed = true;
                SecondChancePurchasePopUp popUp = (m_game as ActualGame).OpenSecondChancePopup();
                while (popUp.processing)
                {
                    yield return null;
                }
                // The popup's playBonusMode answer decides whether the bonus sweep here and the
                // game-over in LoseRoutine run; when it is false, both are skipped.
                m_readyToLose = popUp.playBonusMode;
            }
            // Turns frenzy off, plays the win animation, waits one second, then shows the times-up
            // banner for three seconds before the sweep begins.
            if (m_readyToLose)
            {
                if (this.m_game as ActualGame)
                {
                    (m_game as ActualGame).ForceFrenzyOff();
                }
                bool waitingForAnimationToFinish = false;
                this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.Win);
                yield return new WaitForSeconds(1f);
                while (waitingForAnimationToFinish)
                {
                    yield return null;
                }
                HudInstance.ShowTimesUpBonusMode(3f);
                yield return new WaitForSeconds(3.1f);
                // Sweeps from the last occupied row down through maxRowsOnScreen + 1 rows, one row
                // every 0.1 seconds. For example, last row 20 with 12 rows on screen gives an end
                // of 7, so rows 20 down to 8 are processed.
                int startRow = board.lastOccupiedRow;
                int endRow = startRow - board.maxRowsOnScreen - 1;
                var curRow = startRow;

                while (curRow > endRow)
                {
                    // Even rows hold colCount cells and odd rows one fewer. For example, colCount
                    // 11 gives 11 and 10.
                    var rowSize = curRow % 2 == 0 ? board.colCount : board.colCount - 1;

                    for (var curCol = 0; curCol < rowSize; curCol++)
                    {
                        var cell = board.GetCells(curCol, curRow);
                        if (cell != null && cell.Count > 0)
                        {
                            for (int i = 0; i < cell.Count; i++)
                            {
                                // Every bubble in the cell that is not a PacColoredBubble is
                                // swapped for a pooled bomb on the same layer, and the old bubble
                                // is returned to the pool.
                                var cc = cell[i] as PacColoredBubble;
                                if (cc == null)
                                {
                                    var layer = cell[i].layer;
                                    board.RemoveCell(curCol, curRow, layer);
                                    // The bomb needs its board and type set before SetCell places
                                    // it.
                                    var bomb = QuameVio.BubbleShooter.PoolManager.GetInstance(bubbleDatabase.GetBubblePrefab(BOMB_BUBBLE_TYPE));
                                    var bombB = bomb.GetComponent<QuameVio.BubbleShooter.BombBubble>();
                                    var trans = GameObject.Instantiate(m_bombTransition);
                                    bombB.board = board;
                                    bombB.bubbleType = BOMB_BUBBLE_TYPE;
                                    board.SetCell(curCol, curRow, bombB, layer);
                                    trans.transform.position = bombB.transform.position;
                                    // Each bomb activates 1.1 seconds after it is placed, so rows
                                    // already swept start going off while later rows are still
                                    // being placed.
                                    bombB.ScheduleActivate(1.1f);
                                    QuameVio.BubbleShooter.PoolManager.PoolObject(cell[i].gameObject);
                                }
                            }
                        }
                    }
                    yield return new WaitForSeconds(0.1f);
                    curRow -= 1;
                }
                // For four seconds, drops loose bubbles every half second. The first drop happens
                // on the first frame because dropLeft starts at 0, which gives about eight drops,
                // then one final drop.
                var howLong = 4f;
                var DropInterval = 0.5f;
                var dropLeft = 0f;
                do
                {
                    dropLeft -= UnityEngine.Time.deltaTime;
                    if (dropLeft < 0f)
                    {
                        DropUnanchoredBubbles();
                        dropLeft = DropInterval;
                    }
                    howLong -= Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                } while (howLong > 0f);
                DropUnanchoredBubbles();
                yield return new WaitForEndOfFrame();
                yield return base.LoseSequence();
            }
        }

        /// <summary>
        /// Sorts the bubble into common or rare emoji and rolls an emoji from the rescue service.
        /// Already-named bubbles keep their data, and unnamed ones take the rolled emoji. Each
        /// emoji bubble raises EmojiMax by one, which raises the count event.
        /// </summary>
        protected void SetupEmojiBubble(QuameVio.BubbleShooter.IBubble bubble)
        {
            EmojiBubbleCommon foundEmojiCommon = bubble as EmojiBubbleCommon;
            EmojiBubbleRare foundEmojiRare = bubble as EmojiBubbleRare;
            EmojiTypeEnum foundEmojiType = EmojiTypeEnum.None;
            if(foundEmojiCommon != null)
            {
                foundEmojiType = EmojiTypeEnum.Common;
            }
            else if(foundEmojiRare != null)
            {
                foundEmojiType = EmojiTypeEnum.Rare;
            }

            if(foundEmojiType != EmojiTypeEnum.None)
            {
                // The roll comes from the rescue service for the type found above.
                EmojiBaseData pickedEmoji = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().PerformEmojiRandomRoll(foundEmojiType); 
                if(foundEmojiCommon != null)
                {
                    if(string.IsNullOrEmpty(foundEmojiCommon.GetEmojiBubbleData.Name))
                    {
                        foundEmojiCommon.Init(pickedEmoji);
                    }
                    // HandleRequestFlyToPositionEmoji removes itself after its first call, so each
                    // subscription made here serves one fly-to.
                    foundEmojiCommon.RequestFlyToPositionEmoji += HandleRequestFlyToPositionEmoji;
                    EmojiMax++;
                }
                if(foundEmojiRare != null)
                {
                    if(string.IsNullOrEmpty(foundEmojiRare.GetEmojiBubbleData.Name))
                    {
                        foundEmojiRare.Init(pickedEmoji);
                    }
                    foundEmojiRare.RequestFlyToPositionEmoji += HandleRequestFlyToPositionEmoji;
                    EmojiMax++;
                }
            }

            // Clock bubbles get a handler that sends their fly-to toward the HUD clock.
            QuameVio.BubbleShooter.ClockBubble foundClockBubble = bubble as QuameVio.BubbleShooter.ClockBubble;
            if(foundClockBubble != null)
            {
                ((QuameVio.BubbleShooter.ClockBubble)bubble).RequestFlyToPositionClock += HandleRequestFlyToPositionClock;
            }
        }

        /// <summary>
        /// Runs after the base: wires emoji and clock handlers, sets the super type on modifier
        /// bubbles, pools pop effects once, and counts food into the segment counters.
        /// </summary>
        protected override void OnBubbleAddedOnBoard(QuameVio.BubbleShooter.IBubble bubble)
        {
            base.OnBubbleAddedOnBoard(bubble);

            // Unsubscribe from powerPellet events 
            if(bubble is QuameVio.BubbleShooter.SuperPowerPellet ||
                bubble is QuameVio.BubbleShooter.SuperChompBubble ||
                bubble is SplitChompSuper ||
                bubble is QuameVio.BubbleShooter.SuperBounceBubble ||
                bubble is QuameVio.BubbleShooter.PacPopVerticalStrikeBubble)
            {
                // Removes this shooter's OnBubbleActivated handler from super bubbles placed on
                // the board.
                bubble.ActivateEvent -= this.OnBubbleActivated;
            }
            SetupEmojiBubble(bubble);
            this.SetupLaternDrainAndFill(bubble);

            // The pop effect of the first PacColoredBubble placed stands in for all later ones;
            // pooling happens a single time.
            if(!this.popEffectsArePreloaded && (bubble as PacColoredBubble) != null)
            {
                this.popEffectsArePreloaded = true;
                QuameVio.BubbleShooter.PoolManager.PreloadObjects((bubble as PacColoredBubble).GetPopEffect(), this.numOfPopEffectsToPreload);
            }

            // Passing false sends food placed during play to the segment counters, which decide
            // the win.
            this.AddFoodIfFood(bubble, false);
            this.HandleTutorialIdleEvent();
        }

        /// <summary>
        /// Updates per-turn counters before the base runs, so the super meters and rescued emojis
        /// are recorded before base pop handling.
        /// </summary>
        protected override void OnBubblePopped(QuameVio.BubbleShooter.IBubble bubble)
        {
            if (bubble as QuameVio.BubbleShooter.PlusBubble != null)
            {
                UpdateIfPlusBubblePopped(bubble);
            }

            if (bubble as QuameVio.BubbleShooter.ClockBubble)
            {
                m_poppedClockThisTurn = true;
            }

            m_bubblesPoppedThisTurn++;
            this.m_haveBubblesPoppedThisTurn = true;
            // Meters are charged before the base pop scoring, so IsSuperNext and the queue are
            // read as they stand at the moment of the pop.
            this.UpdateSuperBubbleCounter(bubble);
            this.CheckForEmojiBubbleRescued(bubble);
            // The base receives frenzy state as 1 or 0.
            base.OnBubblePopped(bubble, FrenzyModeActive ? 1 : 0);
            if (null != this.TutorialResetUserIdleEvent)
            {
                this.TutorialResetUserIdleEvent();
            }
            // check anchors after a multi hit pops so the hanging things from it will drop if thats the case
            MultiHitWildcardBubble multiBub = bubble as MultiHitWildcardBubble;

            if (multiBub != null)
            {
                // Waits until the end of the frame before dropping loose bubbles, so bubbles
                // hanging from the multi-hit bubble can fall.
                StartCoroutine(CheckAnchorsNextFrame());
            }

            // Each clock bubble popped adds ClockBubble.TIME_ADDED to the HUD timer.
            QuameVio.BubbleShooter.ClockBubble clock = bubble as QuameVio.BubbleShooter.ClockBubble;
            if (clock != null && null != this.AddTimeToHUDTimerEvent)
            {
                this.AddTimeToHUDTimerEvent(QuameVio.BubbleShooter.ClockBubble.TIME_ADDED);
            }
        }

        protected override void OnBubbleDropEnded(QuameVio.BubbleShooter.IBubble bubble)
        {
            base.OnBubbleDropEnded(bubble, FrenzyModeActive ? 1 : 0);
        }

        protected override void OnLaunchedBubblePopEnded(QuameVio.BubbleShooter.IBubble bubble)
        {
            base.OnLaunchedBubblePopEnded(bubble, FrenzyModeActive ? 1 : 0);
        }

        public void AddTimeToHUDTimer(float extention)
        {
            if (null != AddTimeToHUDTimerEvent)
            {
                AddTimeToHUDTimerEvent(extention);
            }
        }

        protected void CheckForEmojiBubbleRescued(QuameVio.BubbleShooter.IBubble bubble)
        {
            EmojiBubble checkForEmojiBubble = bubble as EmojiBubble;
            if(checkForEmojiBubble != null)
            {
                m_savedEmojis.Add(checkForEmojiBubble.GetEmojiBubbleData);
            }
        }

        private IEnumerator CheckAnchorsNextFrame()
        {
            yield return new WaitForEndOfFrame();

            DropUnanchoredBubbles();
        }

        /// <summary>
        /// A dropped clock counts like a popped one: it sets the turn flag and adds time. Dropped
        /// coloured bubbles charge a meter at a fifth of the pop rate.
        /// </summary>
        protected override void OnBubbleDropped(QuameVio.BubbleShooter.IBubble bubble)
        {
            if (bubble as QuameVio.BubbleShooter.ClockBubble)
            {
                m_poppedClockThisTurn = true;
            }
            this.UpdateSuperBubbleCounter(bubble);
            base.OnBubbleDropped(bubble);
            if (null != this.TutorialResetUserIdleEvent)
            {
                this.TutorialResetUserIdleEvent();
            }

            QuameVio.BubbleShooter.ClockBubble clock = bubble as QuameVio.BubbleShooter.ClockBubble;
            if (clock != null && null != this.AddTimeToHUDTimerEvent)
            {
                this.AddTimeToHUDTimerEvent(QuameVio.BubbleShooter.ClockBubble.TIME_ADDED);
            }
        }

        /// <summary>
        /// The bubble is launched before the base handles the firework launch.
        /// </summary>
        protected override void OnFireworkBubbleLaunched(QuameVio.BubbleShooter.IBubble launchedBubble)
        {
            launchedBubble.Launch();
            base.OnFireworkBubbleLaunched(launchedBubble);
        }

        /// <summary>
        /// If the landing cell holds a blinky bubble, the landed bubble takes that cell's column
        /// and row. Analytics totals are then recorded and the rainbow slot index is reset before
        /// the base runs.
        /// </summary>
        protected override void OnBubbleLandedOnBoard(QuameVio.BubbleShooter.IBubble landedBubble)
        {
            GridPosition indexFromWorldPoint = this.board.GetIndexFromWorldPoint(landedBubble.gameObject.transform.position);
            List<QuameVio.BubbleShooter.IBubble> cells = this.board.GetCells(indexFromWorldPoint);
            if (cells.Count > 0)
            {
                foreach (QuameVio.BubbleShooter.IBubble bubble in cells)
                {
                    QuameVio.BubbleShooter.BlinkyBubble blinky = bubble as QuameVio.BubbleShooter.BlinkyBubble;
                    if (blinky != null)
                    {
                        // Forces the landed bubble's grid index to the cell computed from its
                        // world position.
                        landedBubble.col = indexFromWorldPoint.col;
                        landedBubble.row = indexFromWorldPoint.row;
                    }
                }
            }
            // Snapshots for analytics; the thrown figure reads one less than bubblesGenerated.
            this.BubblesThrownForAnalytics = this.bubbleQueue.bubblesGenerated;
            this.BubblesRemainingForAnalytics = this.bubbleQueue.bubbleCount;
            this.m_replacedForRainbowBubble = -1;
            base.OnBubbleLandedOnBoard(landedBubble);
            if (null != this.TutorialResetUserIdleEvent)
            {
                this.TutorialResetUserIdleEvent();
            }
            // After a super lands, its marker is removed from the queue, the character plays
            // SuperHit and a camera shake is requested.
            if (this.IsSuperShot)
            {
                this.bubbleQueue.RemoveSuper();
                this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.SuperHit);
                if (null != RequestCameraShakeEvent)
                {
                    RequestCameraShakeEvent();
                }
            }
        }

        /// <summary>
        /// Counts the bubble, resets the combo and MiscId, and counts the super if one is in front.
        /// It locks the super button until StartTurnSequence unlocks it, then runs the base.
        /// </summary>
        protected override void OnBubbleThrown(QuameVio.BubbleShooter.IBubble thrownBubble)
        {
            LevelStats.bubblesUsed++;
            // Each throw starts scoring again at POP_SCORES[0].
            this.ResetComboCounter();
            // Zeroing MiscId makes IsRainbowBoosterFromRainbowPellet report false for this bubble
            // afterwards.
            thrownBubble.MiscId = 0;
            if (this.IsSuperNext)
            {
                this.SupersUsed++;
                this.superDirectionCheck = false;
            }
            // The super button and HUD super clicks stay off until StartTurnSequence turns them
            // back on.
            this.DispatchUpdateSuperButtonState(false);
            this.m_replacedForSuperBlastBubble = -1;
            this.HudInstance.AllowSuperButtonClick = false;
            if (null != this.TutorialBubbleThrownEvent)
            {
                this.TutorialBubbleThrownEvent();
            }
            if (thrownBubble as QuameVio.BubbleShooter.RainbowBubble != null && this.m_rainbowBubbleFromSecondChance)
            {
                this.m_rainbowBubbleFromSecondChance = false;
            }
            base.OnBubbleThrown(thrownBubble);
            if (null != this.TutorialResetUserIdleEvent)
            {
                this.TutorialResetUserIdleEvent();
            }

            if (thrownBubble as QuameVio.BubbleShooter.SuperBounceBubble)
            {
                this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.SuperHit);
            }
        }

        private void HandlePregameRainbowBooster()
        {
        }

        /// <summary>
        /// Inserts a rainbow bubble at queue index where, only while the RainbowPellet booster is
        /// active and the count inserted is below the A/B cap.
        /// </summary>
        private void AddRainbowBooster(int where)
        {
            if (m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.RainbowPellet))
            {
                if (m_rainbowBoosterTracker < ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterAmountRainbowQueue))
                {
                    bubbleQueue.InsertBubbleInQueue(RAINBOW_BUBBLE, where);
                    // bubbleCount goes up with the insertion, so the rainbow is an extra bubble
                    // rather than taking the place of one.
                    bubbleQueue.bubbleCount++;
                    m_rainbowBoosterTracker++;
                    //needs to make sure it is subscribed to before activating
                    bubbleQueue.PlayNextBubbleSequence();
                }
                // Logged whenever the booster is active, including when the cap blocked the
                // insertion.
                Debug.Log("Queue length : " + bubbleQueue.bubbles.Length);
            }
        }

        private void HandlePregameSuperAndObstacleBooster()
        {
            if (!m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.ObstacleSwap))
            {
            }
        }

        /// <summary>
        /// Each call adds another ten bubbles while the PlusTenBubbles booster is active.
        /// </summary>
        public void AwardPlusTenBubbles()
        {
            if (m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.PlusTenBubbles))
            {
                bubbleQueue.bubbleCount += 10;
            }
        }

        /// <summary>
        /// Goes through ModiSuperCurrent, which doubles the amount under this same booster and
        /// clamps it. From an empty meter, 0 + 2 clamps to 1, so the SuperChomp meter starts full.
        /// </summary>
        public void AwardSuperPellet()
        {
            if (m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.SuperPellet))
            {
                this.UpdateSuperValue(SuperType.SuperChomp, 1f);
            }
        }

        /// <summary>
        /// Turns on the score booster regardless of the active pregame booster set.
        /// </summary>
        public void AwardScoreBooster()
        {
            m_scoreBoosterEnabled = true;
        }

        /// <summary>
        /// Only with the ObstacleSwap booster: walks the board in blocks of five rows. For example,
        /// 12 rows give blocks 0–4, 5–9 and 10–11.
        /// </summary>
        protected void PopulateObstacleSwaps()
        {
            if (m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.ObstacleSwap))
            {
                // collect swap candidates in blocks of 5 rows
                for (int i = 0; i < board.rowCount; i += 5) 
                {
                    var pelletSwaps = new List<GridPosition>();
                    var ghostSwaps = new List<GridPosition>();
                    // The inner loop stops at rowCount, so the last block may hold fewer than five
                    // rows.
                    for (int j = 0; j < 5 && i + j < board.rowCount; j++) 
                    {
                        var row = i + j;
                        for (int k = 0; k < board.colCount; k++) 
                        {
                            var cells = board.GetCells(k, row);
                            if (cells.Count > 0) 
                            {
                                foreach (var cell in cells) 
                                {
                                    // Coloured bubbles become ghost candidates, and replaceable
                                    // non-coloured bubbles become pellet candidates.
                                    if (cell is PacColoredBubble) 
                                    {
                                        ghostSwaps.Add(new GridPosition(k, row));
                                    }
                                    else if (!IsIrreplaceable(cell)) 
                                    {
                                        pelletSwaps.Add(new GridPosition(k, row));
                                        // Stops looking at this cell's layers after the first
                                        // pellet candidate, so a cell adds at most one pellet
                                        // position; coloured layers met before it still add ghost
                                        // positions.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Food, championship ghosts, match clouds, common and rare emoji bubbles, and floating
        /// bubbles are never taken as pellet swap candidates.
        /// </summary>
        private bool IsIrreplaceable(QuameVio.BubbleShooter.IBubble bubbleCandidate) 
        {
            return bubbleCandidate is QuameVio.BubbleShooter.ColorlessFoodBubble || 
                    bubbleCandidate is QuameVio.BubbleShooter.ChampionshipModeGhost ||
                    bubbleCandidate is QuameVio.BubbleShooter.MatchCloudBubble ||
                    bubbleCandidate is EmojiBubbleCommon || 
                    bubbleCandidate is EmojiBubbleRare ||
                    bubbleCandidate.isFloating;
        }

        /// <summary>
        /// Clears per-turn pop tracking, unlocks the super button, runs the pregame hooks, resets
        /// every per-type scored flag, ends a super that was just shot, then schedules extra board
        /// chunks.
        /// </summary>
        protected override System.Collections.IEnumerator StartTurnSequence()
        {
            this.m_haveBubblesPoppedThisTurn = false;
            this.m_bubblesPoppedThisTurn = 0;
            this.DispatchUpdateSuperButtonState(true);

            this.HandlePregameSuperAndObstacleBooster();
            this.HandlePregameRainbowBooster();

            // setup the did score this turn dictionary
            List<SuperType> keys = new List<SuperType>();
            // Keys are copied first so the dictionary is not changed while its key collection is
            // being enumerated.
            foreach (SuperType key in this.m_didScoreThisTurn.Keys)
            {
                keys.Add(key);
            }
            foreach (SuperType key in keys)
            {
                if (this.m_didScoreThisTurn.ContainsKey(key))
                {
                    this.m_didScoreThisTurn[key] = false;
                }
                else
                {
                    this.m_didScoreThisTurn.Add(key, false);
                }
            }

            // A super fired last turn is switched off here; the setter's change check keeps this
            // from counting twice with EndTurnSequence.
            if (this.IsSuperShot)
            {
                this.IsSuperActive = false;
            }
            // Allows HUD super clicks again after OnBubbleThrown disabled them.
            this.HudInstance.AllowSuperButtonClick = true;

            // The turn sequence returns at once, while the board chunk addition runs in its own
            // coroutine.
            base.StartCoroutine(WaitThenAddBubbles());
            yield break;
        }

        /// <summary>
        /// Waits four end-of-frame steps before the blitz service adds bubbles to the board using
        /// this shooter's colour randomizers.
        /// </summary>
        private IEnumerator WaitThenAddBubbles()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // A level editor's test level is played as painted: no chunks are added above it.
            if (!IsLevelEditorGame)
            {
                Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<EmojiBlitzService>().AddMoreBubblesToBoard(board, bubbleDatabase, this.colorRandomizers);
            }
            yield break;
        }

        /// <summary>
        /// Switching frenzy on or off also switches the ActualGame frenzy background.
        /// </summary>
        public bool FrenzyModeActive
        {
            get
            {
                return m_frenzyModeActive;
            }
            set
            {
                m_frenzyModeActive = value;
                if (m_frenzyModeActive)
                {
                    if (this.m_game as ActualGame)
                    {
                        (this.m_game as ActualGame).FrenzyBkgOn();
                    }
                }
                else
                {
                    if (this.m_game as ActualGame)
                    {
                        (this.m_game as ActualGame).FrenzyBkgOff();
                    }
                }
            }
        }

        private void ResetComboCounter()
        {
            this.combo = 0;
        }

        private void IncreaseComboCounter()
        {
            this.combo++;
        }

        /// <summary>
        /// Base multiplier plus the additive times the completed location index, with a negative
        /// index treated as 0. For example, if the base were 2 and the additive 0.5, index 3 would
        /// give 3.5. The result is cached until StartGame resets it.
        /// </summary>
        private float FrenzyModeMultiplier
        {
            get
            {
                if (m_frenzyModeMultiplier == 0)
                {
                    // computed lazily and cached
                    m_frenzyModeMultiplier = GamePlayConsts.BASE_FRENZY_MODE_MULTIPLIER;
                    // Save data may hold a negative index, and it counts as 0 here.
                    int locIndex = this.SaveService.playerData.completedLocationIndex;
                    if (locIndex < 0)
                    {
                        locIndex = 0;
                    }
                    m_frenzyModeMultiplier += GamePlayConsts.SET_COLLECTED_FRENZY_MODE_ADDITIVE * locIndex;
                }
                return m_frenzyModeMultiplier;
            }
        }

        /// <summary>
        /// Multiplies the base value by the location multiplier, the frenzy factor and the score
        /// booster factor, then rounds with Mathf.RoundToInt, which rounds halves to the nearest
        /// even number.
        /// </summary>
        protected override int CalculateScore(int bubblePopScore, bool isDrop)
        {
            float locationMultiplier = this.SaveService.playerData.BaseScoreMultiplier;
            float boosterFactor = 1f;
            if (m_scoreBoosterEnabled)
            {
                boosterFactor = GamePlayConsts.BASE_SCORE_BOOSTER_MULTIPLIER;
            }
            float modeFactor = 1f;
            if (FrenzyModeActive)
            {
                modeFactor = FrenzyModeMultiplier;
            }
            // Drops use DROP_SCORE and leave the combo unchanged.
            if (isDrop)
            {
                return Mathf.RoundToInt((GamePlayConsts.DROP_SCORE * locationMultiplier * modeFactor) * boosterFactor);
            }
            // The combo rises before it is read, so the first pop after a throw reads 1 and uses
            // POP_SCORES[0]. The second pop uses [1], and the fifth and every later pop use [4].
            this.IncreaseComboCounter();
            switch (this.combo)
            {
                case 0:
                case 1:
                    return Mathf.RoundToInt((GamePlayConsts.POP_SCORES[0] * locationMultiplier * modeFactor) * boosterFactor);
                case 2:
                    return Mathf.RoundToInt((GamePlayConsts.POP_SCORES[1] * locationMultiplier * modeFactor) * boosterFactor);
                case 3:
                    return Mathf.RoundToInt((GamePlayConsts.POP_SCORES[2] * locationMultiplier * modeFactor) * boosterFactor);
                case 4:
                    return Mathf.RoundToInt((GamePlayConsts.POP_SCORES[3] * locationMultiplier * modeFactor) * boosterFactor);
                default:
                    return Mathf.RoundToInt((GamePlayConsts.POP_SCORES[4] * locationMultiplier * modeFactor) * boosterFactor);
            }
        }

        /// <summary>
        /// Waits for any camera shake to finish, then picks a character reaction from this turn's
        /// pops, ends a shot super and drops loose bubbles.
        /// </summary>
        protected override System.Collections.IEnumerator EndTurnSequence()
        {
            yield return base.StartCoroutine(EndTurnForceWait());
            // Reactions: no pops plays MissedShot. Two or more play BubblePopped, or TimeExtended
            // if a clock went, and report a match. A single pop reacts only if a clock went.
            if (!this.m_haveBubblesPoppedThisTurn)
            {
                this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.MissedShot);
            }
            else
            {
                // A single pop without a clock plays no reaction and reports no match.
                if (m_bubblesPoppedThisTurn >= 2)
                {
                    if (this.m_poppedClockThisTurn)
                    {
                        this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.TimeExtended);
                    }
                    else
                    {
                        this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.BubblePopped);
                    }
                    if (null != this.ReportMatchMadeEvent)
                    {
                        this.ReportMatchMadeEvent();
                    }
                }
                else
                {
                    if (m_poppedClockThisTurn)
                    {
                        m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.TimeExtended);
                    }
                }
            }
            if (this.IsSuperShot)
            {
                this.IsSuperActive = false;
            }
            // Drops loose bubbles once more at the end of every turn.
            DropUnanchoredBubbles();
            yield break;
        }

        /// <summary>
        /// With an ActualGame whose shake is active, checks every 0.1 seconds until the shake
        /// stops.
        /// </summary>
        protected virtual IEnumerator EndTurnForceWait()
        {
            // check camshake
            if (m_game is ActualGame)
            {
                ActualGame temp = m_game as ActualGame;
                if (temp.CamShake.ShakeActive)
                {
                    do
                    {
                        yield return new WaitForSeconds(0.1f);
                    } while (temp.CamShake.ShakeActive);
                }
            }
            yield break;
        }

        protected void SetupSuperValues(QuameVio.BubbleShooter.ILevelData levelData)
        {
        }

        /// <summary>
        /// Inserts the rate or overwrites an existing one; a rate of 0 turns charging off for that
        /// type.
        /// </summary>
        public void SetSuperFillRate(SuperType type, float fillRate)
        {
            if (m_superFillRate.ContainsKey(type))
            {
                m_superFillRate[type] = fillRate;
            }
            else
            {
                m_superFillRate.Add(type, fillRate);
            }
        }

        /// <summary>
        /// A type with no entry reads as 0, meaning it is not charged.
        /// </summary>
        public float GetSuperFillRate(SuperType type)
        {
            if (m_superFillRate.ContainsKey(type))
            {
                return m_superFillRate[type];
            }
            return 0f;
        }

        /// <summary>
        /// Picks the first type with a positive fill rate in the order BounceChomp, LineChomp,
        /// SplitChomp, otherwise SuperChomp. For example, rates set for both LineChomp and
        /// SplitChomp give LineChomp.
        /// </summary>
        private SuperType ActiveSuperOnThisLevel
        {
            get
            {
                SuperType returnType = SuperType.SuperChomp;
                if (GetSuperFillRate(SuperType.BounceChomp) > 0)
                {
                    returnType = SuperType.BounceChomp;
                }
                else if (GetSuperFillRate(SuperType.LineChomp) > 0)
                {
                    returnType = SuperType.LineChomp;
                }
                else if (GetSuperFillRate(SuperType.SplitChomp) > 0)
                {
                    returnType = SuperType.SplitChomp;
                }
                return returnType;
            }
        }

        /// <summary>
        /// Gives super modifier bubbles the level's active super type; any other bubble is left
        /// alone.
        /// </summary>
        private void SetupLaternDrainAndFill(QuameVio.BubbleShooter.IBubble bubble)
        {
            SuperPowerModifierBubble superBubble = bubble as SuperPowerModifierBubble;
            if (null != superBubble)
            {
                superBubble.MySuperType = this.ActiveSuperOnThisLevel;
            }
        }

        /// <summary>
        /// Adds value to the type's meter, doubling it first under the SuperPellet booster, clamps
        /// the result and returns it. For example, 0.7 plus 0.2 under the booster gives 1.1, which
        /// clamps to 1.
        /// </summary>
        public float ModiSuperCurrent(SuperType type, float value)
        {
            if (m_activePregameBoosters.Contains(BoosterType.EditorBoosterTypesPreGame.SuperPellet))
            {
                value *= 2f;
            }
            if (this.m_currentSuperValues.ContainsKey(type))
            {
                this.m_currentSuperValues[type] += value;
            }
            else
            {
                this.m_currentSuperValues.Add(type, value);
            }
            // Clamping happens after the add, so a large positive or negative amount still leaves
            // the meter between 0 and 1.
            this.CheckSuperCurrentLimit(type);
            return this.m_currentSuperValues[type];
        }

        /// <summary>
        /// Replaces the meter value, creating the entry if needed, then clamps it.
        /// </summary>
        public void SetSuperCurrent(SuperType type, float amount)
        {
            if (m_currentSuperValues.ContainsKey(type))
            {
                m_currentSuperValues[type] = amount;
            }
            else
            {
                m_currentSuperValues.Add(type, amount);
            }
            CheckSuperCurrentLimit(type);
        }

        public float GetSuperCurrent(SuperType type)
        {
            if (m_currentSuperValues.ContainsKey(type))
            {
                return m_currentSuperValues[type];
            }
            return 0f;
        }

        /// <summary>
        /// Holds every meter between 0 and 1; fill and drain bubbles pass ±1 and rely on this
        /// clamp.
        /// </summary>
        private void CheckSuperCurrentLimit(SuperType type)
        {
            if (this.m_currentSuperValues[type] < 0f)
            {
                this.m_currentSuperValues[type] = 0f;
            }
            if (this.m_currentSuperValues[type] > 1f)
            {
                this.m_currentSuperValues[type] = 1f;
            }
        }

        /// <summary>
        /// Counts food bubbles and fruit bubbles. Load passes true to count into FoodCount and
        /// FoodCountMax, and board additions pass false to count into the segment pair.
        /// </summary>
        protected virtual void AddFoodIfFood(QuameVio.BubbleShooter.IBubble bubble, bool useDisplay)
        {
            QuameVio.BubbleShooter.FoodBubble foodBubble = bubble as QuameVio.BubbleShooter.FoodBubble;
            QuameVio.BubbleShooter.ColorlessFoodBubble fruitBubble = bubble as QuameVio.BubbleShooter.ColorlessFoodBubble;
            if (null != fruitBubble)
            {
                // Fruit gets its fly-to handler even while ReplacingBubbles blocks the counting
                // below.
                fruitBubble.RequestFlyToPosition += this.HandleRequestFlyToPositionFruit;
            }
            if (null != fruitBubble || null != foodBubble)
            {
                // Bubbles swapped in during super activation or deactivation leave the counts
                // alone.
                if (ReplacingBubbles)
                {
                    return;
                }
                // useDisplay true updates the pair that raises HUD count events.
                if (useDisplay)
                {
                    this.FoodCount++;
                    this.FoodCountMax++;
                }
                else
                {
                    // The maximum goes up before the current value. For example, 0/0 becomes a
                    // maximum of 1 and then a current of 1.
                    this.FoodCountMaxSegment++;
                    this.FoodCountSegment++;
                }
            }
        }

        /// <summary>
        /// Removes the fruit fly-to handler and decrements both the segment count and FoodCount,
        /// unless bubbles are being replaced.
        /// </summary>
        protected virtual void RemoveFoodIfFood(QuameVio.BubbleShooter.IBubble bubble)
        {
            QuameVio.BubbleShooter.FoodBubble foodBubble = bubble as QuameVio.BubbleShooter.FoodBubble;
            QuameVio.BubbleShooter.ColorlessFoodBubble fruitBubble = bubble as QuameVio.BubbleShooter.ColorlessFoodBubble;
            if (null != fruitBubble)
            {
                fruitBubble.RequestFlyToPosition -= this.HandleRequestFlyToPositionFruit;
            }
            if (null != fruitBubble || null != foodBubble)
            {
                if (ReplacingBubbles)
                {
                    return;
                }
                // Both counters drop whichever pair counted the bubble, so the segment count can
                // go below zero when food counted at Load is removed. IsGameWon treats zero or
                // below as cleared once any segment food was counted.
                this.FoodCountSegment--;
                this.FoodCount--;
            }
        }

        /// <summary>
        /// The base handles the removal first, then the food counts are updated.
        /// </summary>
        protected override void OnBubbleRemovedOnBoard(QuameVio.BubbleShooter.IBubble bubble)
        {
            base.OnBubbleRemovedOnBoard(bubble);
            this.RemoveFoodIfFood(bubble);
        }

        protected virtual void UpdateIfFoodBubblePopped(QuameVio.BubbleShooter.IBubble bubble)
        {
        }

        /// <summary>
        /// Spawns the plus bubble's trail at the bubble and moves it to the queue over one second,
        /// after which it is returned to the pool.
        /// </summary>
        protected void UpdateIfPlusBubblePopped(QuameVio.BubbleShooter.IBubble bubble)
        {
            UnityEngine.GameObject poolObject = (bubble as QuameVio.BubbleShooter.PlusBubble).GetTrailEffect();
            if (null != poolObject)
            {
                UnityEngine.GameObject tossTrail = QuameVio.BubbleShooter.PoolManager.GetInstance(poolObject);
                tossTrail.transform.position = bubble.gameObject.transform.position;
                base.StartCoroutine(this.LerpEffectPositionOverTime(tossTrail, tossTrail.transform.position, this.bubbleQueue.transform.position, 1f, null));
            }
        }

        /// <summary>
        /// Charges a super meter from a popped or dropped bubble's colour, or fills or drains it
        /// through super fill and drain bubbles. Charging is blocked while a super is in the queue,
        /// after a super shot, after time runs out, or when the FTUE flag forbids supers.
        /// </summary>
        protected virtual void UpdateSuperBubbleCounter(QuameVio.BubbleShooter.IBubble bubble)
        {
            // Bubbles worth no points charge nothing.
            if (bubble.popScore == 0)
            {
                return;
            }
            bool updateOrder = true;
            // Super bubbles themselves do not charge a meter.
            if (bubble as SplitChompSuper != null)
            {
                updateOrder = false;
            }
            if (bubble as QuameVio.BubbleShooter.SuperChompBubble != null)
            {
                updateOrder = false;
            }

            // While a super waits at the front, every super type is marked as scored this turn and
            // charging is skipped.
            if (IsSuperNext)
            {
                updateOrder = true;
                foreach (SuperType type in Enum.GetValues(typeof(SuperType)))
                {
                    if (!m_didScoreThisTurn.ContainsKey(type))
                    {
                        m_didScoreThisTurn.Add(type, true);
                    }
                    else
                    {
                        m_didScoreThisTurn[type] = true;
                    }
                    updateOrder = false;
                }
            }

            if (updateOrder)
            {
                bool didScore = false;
                float fillAmount = 0f;
                GameObject glow = null;
                // Falls back to the super type parsed from the level data when no colour overrides
                // it.
                SuperType typeToFill = this.PacPopLevelData.SuperType.ToEnum<SuperType>();
                QuameVio.BubbleShooter.ColoredBubbleBase coloredBubble = bubble as QuameVio.BubbleShooter.ColoredBubbleBase;
                if (coloredBubble != null)
                {
                    QuameVio.BubbleShooter.BubbleColorMask type = coloredBubble.bubbleColorMask;
                    // Red charges SuperChomp, blue SplitChomp, yellow BounceChomp, and pink
                    // LineChomp with no glow.
                    switch (type)
                    {
                        case QuameVio.BubbleShooter.BubbleColorMask.red:
                            {
                                typeToFill = SuperType.SuperChomp;
                                glow = m_BubbleChargeRed;
                                break;
                            }
                        case QuameVio.BubbleShooter.BubbleColorMask.blue:
                            {
                                typeToFill = SuperType.SplitChomp;
                                glow = m_BubbleChargeBlue;
                                break;
                            }
                        case QuameVio.BubbleShooter.BubbleColorMask.yellow:
                            {
                                typeToFill = SuperType.BounceChomp;
                                glow = m_BubbleChargeYellow;
                                break;
                            }
                        case QuameVio.BubbleShooter.BubbleColorMask.pink:
                            {
                                typeToFill = SuperType.LineChomp;
                                break;
                            }
                        // Any other colour returns from the method, skipping the fill and drain
                        // checks below as well.
                        default:
                            {
                                return;
                            }
                    }

                    // Only types with a positive fill rate charge. A dropped bubble charges a
                    // fifth of the rate, and a popped one also sets the type's scored flag for the
                    // turn.
                    if (GetSuperFillRate(typeToFill) > 0)
                    {
                        if (!m_didScoreThisTurn.ContainsKey(typeToFill))
                        {
                            m_didScoreThisTurn.Add(typeToFill, false);
                        }

                        didScore = false;
                        fillAmount = GetSuperFillRate(typeToFill);

                        if (bubble.isDropped)
                        {
                            // dropped bubbles only charge a fraction
                            fillAmount *= 0.2f;
                            didScore = true;
                        }
                        else
                        {
                            m_didScoreThisTurn[typeToFill] = true;
                            didScore = true;
                        }
                        didScore = true;
                        // The fly-to sound plays as soon as a coloured bubble qualifies, even if a
                        // check further down blocks the charge.
                        if (null != m_chargeFlyToSFX)
                        {
                            m_chargeFlyToSFX.Play();
                        }
                    }
                }

                // A popped fill bubble not set to ignore its effect sends a trail to the HUD super
                // icon over 0.5 seconds and charges a full 1.
                SuperFillBubble superFillBubble = bubble as SuperFillBubble;
                if (null != superFillBubble && bubble.isPopped && !superFillBubble.IgnoreEffect)
                {
                    UnityEngine.GameObject tossTrail = QuameVio.BubbleShooter.PoolManager.GetInstance(superFillBubble.GetTrailEffect());
                    tossTrail.transform.position = superFillBubble.transform.position;
                    base.StartCoroutine(this.LerpEffectPositionOverTime(tossTrail, tossTrail.transform.position, this.HudInstance.GetSuperHUDLocation(), 0.5f, null));
                    didScore = true;
                    fillAmount = 1f;
                }

                // A drain bubble behaves the same way with -1, which the clamp turns into an empty
                // meter.
                SuperDrainBubble superDrainBubble = bubble as SuperDrainBubble;
                if (null != superDrainBubble && bubble.isPopped && !superDrainBubble.IgnoreEffect)
                {
                    UnityEngine.GameObject tossTrail = QuameVio.BubbleShooter.PoolManager.GetInstance(superDrainBubble.GetTrailEffect());
                    tossTrail.transform.position = superDrainBubble.transform.position;
                    base.StartCoroutine(this.LerpEffectPositionOverTime(tossTrail, tossTrail.transform.position, this.HudInstance.GetSuperHUDLocation(), 0.5f, null));
                    didScore = true;
                    fillAmount = -1f;
                }

                // A super anywhere in the first four queue slots, or a super just shot, cancels
                // both the charge and the glow.
                if ((bubbleQueue.bubbles.Length > 0 && bubbleQueue.bubbles[0] as QuameVio.BubbleShooter.ColoredBubble == null && bubbleQueue.bubbles[0] as QuameVio.BubbleShooter.RainbowBubble == null)
                    || (bubbleQueue.bubbles.Length > 1 && bubbleQueue.bubbles[1] as QuameVio.BubbleShooter.ColoredBubble == null && bubbleQueue.bubbles[1] as QuameVio.BubbleShooter.RainbowBubble == null)
                    || (bubbleQueue.bubbles.Length > 2 && bubbleQueue.bubbles[2] as QuameVio.BubbleShooter.ColoredBubble == null && bubbleQueue.bubbles[2] as QuameVio.BubbleShooter.RainbowBubble == null)
                    || (bubbleQueue.bubbles.Length > 3 && bubbleQueue.bubbles[3] as QuameVio.BubbleShooter.ColoredBubble == null && bubbleQueue.bubbles[3] as QuameVio.BubbleShooter.RainbowBubble == null)
                    || IsSuperShot)
                {
                    didScore = false;
                    glow = null;
                }

                // No glow is shown for a type that this level does not charge.
                if (GetSuperFillRate(typeToFill) == 0)
                {
                    glow = null;
                }

                // The glow flies to a fixed world point. Its curve offset is a random point in the
                // unit sphere scaled by 3 across and flipped vertically.
                if (null != glow)
                {
                    UnityEngine.GameObject tossTrail = QuameVio.BubbleShooter.PoolManager.GetInstance(glow);
                    tossTrail.transform.position = bubble.gameObject.transform.position;
                    FlyToThenEffect flyToThenEffect = tossTrail.GetComponent<FlyToThenEffect>();
                    flyToThenEffect.FlyToPosition = new UnityEngine.Vector3(-3f, -8.5f, 0f);
                    // Randomising the curve makes glows from the same pop take different paths.
                    flyToThenEffect.curveMod = UnityEngine.Vector3.Scale(new UnityEngine.Vector3(3f, -1f, 0f), UnityEngine.Random.insideUnitSphere);
                    flyToThenEffect.StartFlySequenceCoroutine();
                }
                bool stopSuperFill = false;
                // Meters stop filling once the HUD timer reaches zero, for example during the lose
                // bonus sweep.
                if (((GameplayHUDCommon)m_game.gameplayHud).timeLeft <= 0)
                    stopSuperFill = true;

                // FTUEForceLevel.superUsable set to false blocks every charge.
                if (FTUEForceLevel.superUsable == false)
                {
                    didScore = false;
                }

                if (!stopSuperFill && didScore)
                {
                    // howFull is the character's fill rate from EmojiCharacterService and acts as
                    // the number of pops needed.
                    int howFull = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterFillRate();
                    // For coloured bubbles, fillAmount equals the rate, or a fifth of it, so the
                    // rate cancels. With howFull 10, a pop adds 0.1 and a drop 0.02, so ten pops
                    // fill the meter, or five under SuperPellet. Fill and drain bubbles pass ±1
                    // directly.
                    float value = coloredBubble != null ? fillAmount / (GetSuperFillRate(typeToFill) * howFull) : fillAmount;
                    UpdateSuperValue(typeToFill, value);
                    if (null != m_chargeSFX)
                    {
                        m_chargeSFX.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the change through ModiSuperCurrent, so booster doubling and clamping happen,
        /// then reports the new value to listeners.
        /// </summary>
        private void UpdateSuperValue(SuperType typeToFill, float amountToAdd)
        {
            float newValue = ModiSuperCurrent(typeToFill, amountToAdd);
            this.DispatchUpdateSuperCounterEvent(typeToFill, newValue);
        }

        protected void DispatchUpdateSuperCounterEvent(SuperType typeToFill, float newValue)
        {
            if (null != UpdateSuperCounterEvent)
            {
                UpdateSuperCounterEvent(typeToFill, newValue);
            }
        }

        /// <summary>
        /// Puts the chosen super's bubble at the front of the queue and empties that meter. If no
        /// super was already active, it also blocks throwing, records the type, activates the super
        /// and immediately re-allows throwing.
        /// </summary>
        public void ActivateSuper(SuperType thisType)
        {
            switch (thisType)
            {
                case SuperType.SuperChomp:
                    {
                        this.AddSuperBubbleInQueue(SUPER_CHOMP_ID);
                        // For SuperChomp, the active bubble's art is swapped when it is a
                        // SuperChompBubble.
                        if (this.bubbleQueue.activeBubble != null)
                        {
                            if (this.bubbleQueue.activeBubble as QuameVio.BubbleShooter.SuperChompBubble != null)
                            {
                                (this.bubbleQueue.activeBubble as QuameVio.BubbleShooter.SuperChompBubble).SwapArtForSuperActivation();
                            }
                        }
                        // Each branch empties its meter after inserting, so a second activation
                        // needs a full recharge.
                        this.SetSuperCurrent(thisType, 0f);
                        break;
                    }
                case SuperType.SplitChomp:
                    {
                        this.AddSuperBubbleInQueue(SPLIT_CHOMP_ID);
                        this.SetSuperCurrent(thisType, 0f);
                        break;
                    }
                case SuperType.BounceChomp:
                    {
                        this.AddSuperBubbleInQueue(BOUNCE_CHOMP_ID);
                        this.SetSuperCurrent(thisType, 0f);
                        break;
                    }
                case SuperType.LineChomp:
                    {
                        this.AddSuperBubbleInQueue(LINE_CHOMP_ID);
                        this.SetSuperCurrent(thisType, 0f);
                        break;
                    }
                default:
                    {
                        UnityEngine.Debug.LogError("Trying to activate an unknown super type.");
                        break;
                    }
            }
            // If a super is already active, the extra super is still inserted and its meter
            // emptied, but SuperActiveType and the super state stay as they were.
            if (!this.IsSuperActive)
            {
                this.BubblesCanBeThrown = false;
                // The type is set before IsSuperActive, because the setter passes SuperActiveType
                // to the launcher.
                this.SuperActiveType = thisType;
                this.IsSuperActive = true;
                // Runs at once rather than after an animation, so throwing is blocked only for the
                // lines in between.
                this.SuperActiveAnimationFinished();
                if (null != this.TutorialSuperActivateClickEvent)
                {
                    this.TutorialSuperActivateClickEvent(this.SuperActiveType);
                }
            }
        }

        /// <summary>
        /// Puts the super at index 0, marks it as a super in the queue and raises bubbleCount, so
        /// the super is extra rather than taking the place of a normal bubble.
        /// </summary>
        private void AddSuperBubbleInQueue(int bubbleType)
        {
            this.bubbleQueue.InsertBubbleInQueue(bubbleType, 0);
            // OnBubbleLandedOnBoard calls RemoveSuper after a super shot lands.
            this.bubbleQueue.AddSuper();
            this.bubbleQueue.bubbleCount++;
        }

        /// <summary>
        /// Re-allows throwing, notifies the tutorial, runs the activation effects and starts the
        /// per-frame super check.
        /// </summary>
        private void SuperActiveAnimationFinished()
        {
            this.pacBubbleLauncher.AllowBubblesToBeThrown();
            if (null != this.TutorialSuperActivatedEvent)
            {
                this.TutorialSuperActivatedEvent(this.SuperActiveType);
            }
            this.SuperActivated(this.SuperActiveType);
            this.superDirectionCheck = true;
            base.StartCoroutine(this.CheckSuperDirection());
        }

        /// <summary>
        /// Raises ReplacingBubbles around the activation effects, notifies the mission service,
        /// switches the ActualGame background on and plays the SuperCharged reaction.
        /// </summary>
        private void SuperActivated(SuperType type)
        {
            ReplacingBubbles = true;
            this.pacBubbleLauncher.popSuperThrownBubbleAtTop = false;
            MissionService.instance.SuperActivated();
            if (this.m_game as ActualGame)
            {
                (this.m_game as ActualGame).TurnBkgOn();
            }

            this.m_emojiCharacter.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.SuperCharged);
            ReplacingBubbles = false;
        }

        /// <summary>
        /// Raises ReplacingBubbles around the deactivation, switches the background off, counts a
        /// used super only on a real change, then drops loose bubbles.
        /// </summary>
        private void SuperDeactivated(SuperType type, bool wasOn)
        {
            ReplacingBubbles = true;
            this.pacBubbleLauncher.popSuperThrownBubbleAtTop = false;
            if (this.m_game as ActualGame)
            {
                (this.m_game as ActualGame).TurnBkgOff();
            }
            // wasOn is true only when the setter saw a real change, so repeated assignments of
            // false do not count more uses.
            if (wasOn)
            {
                LevelStats.superUsedAmount++;
            }

            ReplacingBubbles = false;
            // Dropped after ReplacingBubbles is cleared, so food removed by these drops is
            // counted.
            DropUnanchoredBubbles();
        }



        /// <summary>
        /// Moves the effect from start to end over duration seconds, one step per end of frame,
        /// then returns it to the pool and calls the callback if one was given.
        /// </summary>
        private IEnumerator LerpEffectPositionOverTime(UnityEngine.GameObject effect, UnityEngine.Vector3 startVec3, UnityEngine.Vector3 endVec3, float duration, System.Action lerpCallback = null)
        {
            float timer = 0f;

            do
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
                // Progress is clamped to 1, so the last step lands exactly on the end point even
                // when the timer overshoots.
                var currentValue = Vector3.Lerp(startVec3, endVec3, Mathf.Clamp01(timer / duration));
                effect.transform.position = currentValue;
            } while (timer < duration);

            // The effect goes back to the pool before the callback runs.
            QuameVio.BubbleShooter.PoolManager.PoolObject(effect);

            if (lerpCallback != null)
            {
                lerpCallback();
            }
            yield break;
        }

        /// <summary>
        /// Throwing is re-enabled before the base second-chance sequence, because the timeout
        /// handler had turned it off.
        /// </summary>
        protected override System.Collections.IEnumerator SecondChanceSequence(int quantity)
        {
            this.BubblesCanBeThrown = true;
            yield return base.SecondChanceSequence(quantity);
        }

        protected virtual void ForceHandleSwapEvent()
        {
        }

        /// <summary>
        /// Unsubscribes itself first, so each bonus pellet awards points once.
        /// </summary>
        public void OnBonusPelletPopped(QuameVio.BubbleShooter.IBubble bubble)
        {
            bubble.PopEvent -= this.OnBonusPelletPopped;
            // Scored as a pop, so the combo goes up and later pellets in the same throw score
            // higher.
            int extraPoints = this.CalculateScore(bubble.popScore, false);
            this.AwardPointsBonusMode(extraPoints, bubble.gameObject.transform.position);
        }

        /// <summary>
        /// Zero or negative amounts neither change the score nor spawn a text.
        /// </summary>
        public void AwardPointsBonusMode(int extraPoints, UnityEngine.Vector3 scoreSpawnPosition)
        {
            if (extraPoints > 0)
            {
                this.score += extraPoints;
                this.SpawnScoreAtPosition(extraPoints, scoreSpawnPosition, 0);
            }
        }

        /// <summary>
        /// Adds bounce score and shows it, merging bounces on the same pachinko into one text while
        /// that text is still animating. For example, two bounces of 50 show a single text reading
        /// 100.
        /// </summary>
        protected virtual void OnBubbleBounce(int bounceScore, IPachinko pachinko)
        {
            // The score changes before the positive check, so a zero or negative bounce still
            // updates score without showing text.
            this.score += bounceScore;
            if (bounceScore > 0)
            {
                // An existing text for this pachinko has its number raised instead of a new text
                // being spawned.
                if (this.m_scoreTextEffectDict.ContainsKey(pachinko.pachinkoID))
                {
                    this.m_scoreTextEffectDict[pachinko.pachinkoID].score += bounceScore;
                }
                else
                {
                    QuameVio.BubbleShooter.IScoreTextEffect newScoreText = this.SpawnScoreAtPos(bounceScore, pachinko.scoreOffset.position, FrenzyModeActive ? 1 : 0, true);
                    newScoreText.AnimationEndEvent += this.RemoveScoreListener;
                    this.m_scoreTextEffectDict.Add(pachinko.pachinkoID, newScoreText);
                }
            }
        }

        /// <summary>
        /// Looks up the entry by value, a linear search, and removes it so the next bounce on that
        /// pachinko spawns a new text.
        /// </summary>
        private void RemoveScoreListener(QuameVio.BubbleShooter.IScoreTextEffect scoreEffectToRemove)
        {
            if (this.m_scoreTextEffectDict.ContainsValue(scoreEffectToRemove))
            {
                var kvp = this.m_scoreTextEffectDict.First(entry => entry.Value == scoreEffectToRemove);
                this.m_scoreTextEffectDict.Remove(kvp.Key);
            }
        }

        /// <summary>
        /// Adds the booster to the active set; the AddRainbowBooster, Award and ObstacleSwap checks
        /// read this set.
        /// </summary>
        public void AddPreGameBooster(BoosterType.EditorBoosterTypesPreGame booster)
        {
            this.m_activePregameBoosters.Add(booster);
        }

        /// <summary>
        /// Makes sure the queued bubble's art has a SortingOrder component, then draws it on the
        /// Foreground layer at order 1 when a SetSortingLayer component is present.
        /// </summary>
        protected override void OnBubbleAddedOnQueue(QuameVio.BubbleShooter.IBubble bubble)
        {
            base.OnBubbleAddedOnQueue(bubble);
            QuameVio.BubbleShooter.SetSortingLayer setLayer = bubble.bubbleArt.GetComponent<QuameVio.BubbleShooter.SetSortingLayer>();
            QuameVio.BubbleShooter.SortingOrder sortOrder = bubble.bubbleArt.GetComponent<QuameVio.BubbleShooter.SortingOrder>();
            if (sortOrder == null)
            {
                sortOrder = bubble.bubbleArt.AddComponent<QuameVio.BubbleShooter.SortingOrder>();
            }
            // The SortingOrder is always present here by this point, so only SetSortingLayer
            // decides whether the layer is set.
            if (setLayer != null && sortOrder != null)
            {
                setLayer.sortingLayer = "Foreground";
                sortOrder.sortingOrder = 1;
            }        
        }

        /// <summary>
        /// Fruit flies to the origin and makes the HUD food icon glow when it arrives; the
        /// subscription stays until RemoveFoodIfFood removes it.
        /// </summary>
        private void HandleRequestFlyToPositionFruit(QuameVio.BubbleShooter.ColorlessFoodBubble thisBubble)
        {
            thisBubble.FlyToPosition = new Vector3(0f,0f,0f);
            thisBubble.FlyToCallback = this.HandleFlyToEffectFinished;
        }

        /// <summary>
        /// Emoji bubbles fly to the origin, and their arrival updates the HUD emoji count.
        /// </summary>
        private void HandleRequestFlyToPositionEmoji(EmojiBubble thisBubble)
        {
            thisBubble.FlyToPosition = new Vector3(0f, 0f, 0f);
            thisBubble.FlyToCallback = this.HandleFlyToEffectFinishedEmoji;
            //remove listener as it can only be done once
            thisBubble.RequestFlyToPositionEmoji -= HandleRequestFlyToPositionEmoji;
        }

        /// <summary>
        /// Clocks fly to the HUD clock's world location; the arrival callback has no body.
        /// </summary>
        private void HandleRequestFlyToPositionClock(QuameVio.BubbleShooter.ClockBubble thisBubble)
        {
            thisBubble.FlyToPosition = this.HudInstance.GetClockHUDFlyToWorldLoc;
            thisBubble.FlyToCallback = this.HandleClockFlyToDone;
        }

        private void HandleFlyToEffectFinished()
        {
            this.HudInstance.PlayHudIconGlowEffectForFlyTo();
        }

        private void HandleClockFlyToDone()
        {
        }

        /// <summary>
        /// The count event fires when the fly-to ends, so the HUD shows the new saved count as the
        /// emoji arrives.
        /// </summary>
        private void HandleFlyToEffectFinishedEmoji()
        {
            this.HudInstance.PlayHudIconGlowEffectForFlyToEmoji();
            if (null != EmojiCountUpdatedEvent)
            {
                this.EmojiCountUpdatedEvent(this.EmojiSaved, this.EmojiMax);
            }
        }

        /// <summary>
        /// Unlocks every board bubble and pops it. Multi-hit bubbles are forced even if already
        /// popping, while other bubbles pop only if not already scheduled, dropped or popped.
        /// </summary>
        public void PopAllBubbles()
        {
            QuameVio.BubbleShooter.IBubble[] cells = this.board.cells;
            foreach (QuameVio.BubbleShooter.IBubble bubble in cells)
            {
                if (bubble != null)
                {
                    bubble.RemoveLock(true);
                    // Multi-hit bubbles are forced to pop whatever their current state.
                    if (bubble as MultiHitWildcardBubble != null)
                    {
                        (bubble as MultiHitWildcardBubble).ForcePop();
                    }
                    else if (!bubble.isScheduledToPop && !bubble.isDropped && !bubble.isPopped)
                    {
                        // A SuperChomp on the board pops without triggering its super effect.
                        if (bubble as QuameVio.BubbleShooter.SuperChompBubble != null)
                        {
                            (bubble as QuameVio.BubbleShooter.SuperChompBubble).PopWithoutActivating();
                        }
                        else
                        {
                            bubble.Pop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Polls every frame while a super waits at the front and superDirectionCheck holds. Each
        /// read of IsSuperNext also keeps IsSuperActive in sync.
        /// </summary>
        private IEnumerator CheckSuperDirection()
        {
            while (this.IsSuperNext && superDirectionCheck)
            {
                if (this.pacBubbleLauncher.angle > 100f)
                {
                }
                else if (this.pacBubbleLauncher.angle < 80f)
                {
                }
                yield return new WaitForEndOfFrame();
            }
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Sums the used counts across all booster types.
        /// </summary>
        public int TotalBoostersUsed
        {
            get
            {
                int count = 0;
                foreach (int usedCount in m_usedBoosters.Values)
                {
                    count += usedCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Adds to an existing tally or starts a new one for that booster type.
        /// </summary>
        public void AddToAnalyticBoostersPurchased(int boosterType, int howMany)
        {
            if (m_purchasedBoosters.ContainsKey(boosterType))
            {
                m_purchasedBoosters[boosterType] = m_purchasedBoosters[boosterType] + howMany;
            }
            else
            {
                m_purchasedBoosters.Add(boosterType, howMany);
            }
        }

        /// <summary>
        /// A booster type with no record reads as 0.
        /// </summary>
        public int GetAnalyticBoostersPurchased(int boosterType)
        {
            if (m_purchasedBoosters.ContainsKey(boosterType))
            {
                return m_purchasedBoosters[boosterType];
            }
            return 0;
        }

        public void AddToAnalyticBoostersUsed(int boosterType, int howMany)
        {
            if (m_usedBoosters.ContainsKey(boosterType))
            {
                m_usedBoosters[boosterType] = m_usedBoosters[boosterType] + howMany;
            }
            else
            {
                m_usedBoosters.Add(boosterType, howMany);
            }
        }

        public int GetAnalyticBoostersUsed(int boosterType)
        {
            if (m_usedBoosters.ContainsKey(boosterType))
            {
                return m_usedBoosters[boosterType];
            }
            return 0;
        }

        /// <summary>
        /// True when the active queue bubble is a rainbow whose MiscId is non-zero, and false for
        /// any other active bubble.
        /// </summary>
        public bool IsRainbowBoosterFromRainbowPellet()
        {
            if (bubbleQueue != null && bubbleQueue.activeBubble != null)
            {
                if (this.bubbleQueue.activeBubble.bubbleType == RAINBOW_BUBBLE && bubbleQueue.activeBubble.MiscId != 0)
                {
                    return true;
                }
            }
            else
            {
                // A missing queue or active bubble also reports true.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every assignment raises the count event with the current saved count.
        /// </summary>
        public int EmojiMax
        {
            get
            {
                return this.m_emojiMax;
            }
            set
            {
                this.m_emojiMax = value;
                if (null != EmojiCountUpdatedEvent)
                {
                    this.EmojiCountUpdatedEvent(this.EmojiSaved, this.m_emojiMax);
                }
            }
        }

        public int EmojiSaved
        {
            get
            {
                return this.m_savedEmojis.Count;
            }
        }

        /// <summary>
        /// Returns the live list, so callers see it empty after any flush to the rescue service.
        /// </summary>
        public List<EmojiBaseData> EmojiSavedList
        {
            get
            {
                return this.m_savedEmojis;
            }
        }

        /// <summary>
        /// Fetches EmojiBlitzService from the service loader on first read and caches it for later
        /// reads.
        /// </summary>
        protected EmojiBlitzService blitzService
        {
            get
            {
                if (null == m_blitzService)
                {
                    m_blitzService = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<EmojiBlitzService>();
                }
                return m_blitzService;
            }
        }
    }
}
