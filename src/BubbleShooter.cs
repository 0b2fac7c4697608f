/*
 * Runs one bubble-shooter match. Init creates the board and the launcher, takes the queue and
 * firework launcher from the launcher's object, and wires their events to the handlers here. Load
 * then fills the board from level data and sets the static instance. Throws, landings, pops and
 * drops arrive as events: the handlers notify board bubbles that implement the matching IHandle
 * interfaces, track pending pops and drops in two lists, add score, show pooled score text, and on
 * each activation flood-fill to drop bubbles cut off from anchors and the first row. Intro, turn,
 * win, lose and second-chance flows each run a coroutine that awaits an overridable sequence, then
 * raise an event.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public abstract class BubbleShooter : MonoBehaviour
    {

        /// <summary>
        /// Read-only view of the serialized score text prefabs; a prefab's position in the list is
        /// the scoreIndex that the spawn helpers accept.
        /// </summary>
        protected List<GameObject> ScoreTextPrefabs { get { return scoreTextEffectPrefabs; } }

        /// <summary>
        /// Assigned at the end of Load, not in Init, so the static ForceBubbleUnlock only works
        /// once a level has been loaded.
        /// </summary>
        public static BubbleShooter instance { get; protected set; }

        public BubbleDatabase bubbleDatabase;

        [SerializeField] Board boardPrefab;
        [SerializeField] BubbleLauncher bubbleLauncherPrefab;
        [SerializeField] List<GameObject> scoreTextEffectPrefabs = null;
        [SerializeField] GameObject m_placeHolderBubble = null;

        /// <summary>
        /// Backing flag for inputEnabled. The property setter also pushes the value to the launcher
        /// and the queue.
        /// </summary>
        bool m_isInputEnabled = false;
        int m_score = 0;

        /// <summary>
        /// Bubbles that are scheduled to pop or locked and have not popped yet. areBubblesPopping
        /// is true while this is non-empty. Entries are removed on pop, on unlock and by
        /// ForceBubbleUnlock.
        /// </summary>
        List<IBubble> bubblesScheduledToPop;
        /// <summary>
        /// Bubbles taken off the board by a drop whose drop animation has not ended.
        /// areBubblesDropping reads this, and OnBubbleDropEnded removes each entry.
        /// </summary>
        List<IBubble> bubblesDropping;

        /// <summary>
        /// Row that DropUnanchoredBubbles treats as attached to the ceiling. Load sets it, and
        /// OnBubbleAddedOnBoard can only lower it.
        /// </summary>
        protected int firstRowIndex;

        /// <summary>
        /// Count of running Jiggle coroutines. Each coroutine increments it on entry and decrements
        /// it on every exit path, so isJiggling stays true until every jiggle has finished.
        /// </summary>
        private int jigglingBubbles = 0;

        /// <summary>
        /// Built in Load from the level's randomizers and keyed by RandomType. Load uses it to
        /// recolor randomizable ColoredBubbles and hands it to placeholder bubbles.
        /// </summary>
        protected Dictionary<RandomType, ColorRandomizer> colorRandomizers;

        private bool m_didMakeAMove = false;

        public event System.Action<bool> GameOverEvent;
        public event System.Action PauseEvent;
        public event System.Action ResumeEvent;
        public event System.Action<int> ScoreChangedEvent;
        public event System.Action FirstActionEvent;
        public event System.Action TurnStartEvent;
        public event System.Action TurnEndEvent;
        public event System.Action SecondChanceEvent;
        public event System.Action<bool> InputEnabledChangeEvent;
        public event System.Action IntroEvent;

        public bool isGameOver { get; protected set; }
        public bool isDroppingEnabled { get; protected set; }

        public int turnCount { get; private set; }

        public bool isJiggling { get { return jigglingBubbles > 0; } }

        /// <summary>
        /// FirstActionEvent fires only on a false-to-true change. Init resets the flag to false
        /// without an event, and every later throw sets it to true, so the event fires once per
        /// Init.
        /// </summary>
        public bool didMakeAMove
        {
            get
            {
                return m_didMakeAMove;
            }
            protected set
            {
                bool prev = m_didMakeAMove;
                m_didMakeAMove = value;
                if (prev != m_didMakeAMove && m_didMakeAMove && FirstActionEvent != null) FirstActionEvent();
            }
        }

        public Board board { get; private set; }
        public BubbleLauncher bubbleLauncher { get; private set; }
        public BubbleQueue bubbleQueue { get; private set; }
        public BubbleFireworkLauncher bubbleFireworkLauncher { get; private set; }

        public bool paused { get; protected set; }

        /// <summary>
        /// ScoreChangedEvent fires only when the stored value changes. Adding a zero pop or drop
        /// score raises nothing.
        /// </summary>
        public int score
        {
            get
            {
                return m_score;
            }

            set
            {
                int prevScore = m_score;
                m_score = value;
                if (prevScore != m_score && ScoreChangedEvent != null) ScoreChangedEvent(m_score);
            }
        }

        public int starScore1 { get; set; }
        public int starScore2 { get; set; }
        public int starScore3 { get; set; }

        /// <summary>
        /// Thresholds are checked from the highest down. For example, with starScore1=100,
        /// starScore2=200, starScore3=300, a score of 250 fails the first check and passes the
        /// second, giving 2. The thresholds stay 0 until Load sets them, so before that even a
        /// score of 0 returns 3.
        /// </summary>
        public int stars
        {
            get
            {
                if (score >= starScore3) return 3;
                if (score >= starScore2) return 2;
                if (score >= starScore1) return 1;
                return 0;
            }
        }

        public bool areBubblesPopping { get { return bubblesScheduledToPop.Count > 0; } }
        public bool areBubblesDropping { get { return bubblesDropping.Count > 0; } }

        /// <summary>
        /// The setter needs Init to have run, because it writes straight to bubbleLauncher and
        /// bubbleQueue. Those two get the value on every assignment, while InputEnabledChangeEvent
        /// fires only when the value changes.
        /// </summary>
        public virtual bool inputEnabled
        {
            get
            {
                return m_isInputEnabled;
            }

            set
            {
                bool inputEnabledPrev = m_isInputEnabled;
                m_isInputEnabled = value;
                bubbleLauncher.shootingEnabled = value;
                bubbleQueue.swappingEnabled = value;
                if (inputEnabledPrev != m_isInputEnabled && InputEnabledChangeEvent != null) InputEnabledChangeEvent(m_isInputEnabled);
            }
        }

        public abstract void StartGame();

        /// <summary>
        /// Must run before Load and before any input change. It builds the tracking lists,
        /// instantiates the prefabs, initializes the parts in dependency order (board, then queue,
        /// then the launchers that take both), and subscribes to their events.
        /// </summary>
        public virtual void Init()
        {
            isDroppingEnabled = true;
            bubblesScheduledToPop = new List<IBubble>();
            bubblesDropping = new List<IBubble>();

            didMakeAMove = false;

            board = Instantiate(boardPrefab);
            bubbleLauncher = Instantiate(bubbleLauncherPrefab);

            // The queue and the firework launcher are not separate prefabs: both are fetched from
            // the launcher instance's own GameObject, so the launcher prefab must carry both
            // components.
            bubbleQueue = bubbleLauncher.GetComponent<BubbleQueue>();
            bubbleFireworkLauncher = bubbleLauncher.GetComponent<BubbleFireworkLauncher>();

            board.Init();
            bubbleQueue.Init(board);
            bubbleLauncher.Init(board, bubbleQueue);
            bubbleFireworkLauncher.Init(board, bubbleQueue);

            // These subscriptions route every board insertion and removal, throw and landing into
            // this class. OnDestroy removes the same handlers.
            board.BubbleAddedEvent += OnBubbleAddedOnBoard;
            board.BubbleRemovedEvent += OnBubbleRemovedOnBoard;
            bubbleLauncher.BubbleLandedEvent += OnBubbleLandedOnBoard;
            bubbleLauncher.BubbleThrownEvent += OnBubbleThrown;

            bubbleLauncher.launchMode = BubbleLauncher.LaunchMode.followTrajectory; // default launch mode
            bubbleQueue.BubbleAddedEvent += OnBubbleAddedOnQueue;
        }

        public int forceedScore = -1;

        /// <summary>
        /// Per-bubble bookkeeping for the flood fill in DropUnanchoredBubbles. isVisited marks a
        /// bubble the search has reached, and isAnchored marks one found connected to an anchor or
        /// to the first row.
        /// </summary>
        private class BubbleAnchor
        {
            public IBubble bubble;
            public bool isAnchored;
            public bool isVisited;

            public BubbleAnchor(IBubble bubble, bool isAnchored = false, bool isVisited = false)
            {
                this.bubble = bubble;
                this.isAnchored = isAnchored;
                this.isVisited = isVisited;
            }
        }

        /// <summary>
        /// Capacity of the shared scratch buffer that GetAllCellsNonAlloc fills. Each caller reads
        /// only the first size entries returned for its own call.
        /// </summary>
        private const int m_maxSizeForPreAllocatedArray = 3000;
        private IBubble[] m_preAllocatedBubbles = new IBubble[m_maxSizeForPreAllocatedArray];

        private int m_levelIndex = 0;
        public int LevelIndex
        {
            get { return m_levelIndex; }
            set { m_levelIndex = value; }
        }
        // Used to marked separatelly from regular default campaign game
        private bool m_isLevelEditorGame = false;
        public bool IsLevelEditorGame
        {
            get { return m_isLevelEditorGame; }
            set { m_isLevelEditorGame = value; }
        }

        // Bubbles that don't land on the board
        private void OnNonLandingBubbleThrown(IBubble bubble)
        {
            // Bubbles that never land on the board get the drop check on activation and are
            // unsubscribed again when they pop, so the subscription lasts one flight.
            bubble.ActivateEvent += OnBubbleActivated;
            bubble.PopEvent += OnNanLandingBubblePopped;
        }
        /// <summary>
        /// Shared by board bubbles (subscribed in OnBubbleAddedOnBoard) and non-landing thrown
        /// bubbles. Each activation re-runs the unanchored drop check unless a subclass has turned
        /// isDroppingEnabled off.
        /// </summary>
        protected void OnBubbleActivated(IBubble bubble)
        {
            if (isDroppingEnabled)
            {
                DropUnanchoredBubbles();
            }
        }
        /// <summary>
        /// Removes both subscriptions added by OnNonLandingBubbleThrown, so a pooled bubble that is
        /// reused does not call these handlers twice.
        /// </summary>
        private void OnNanLandingBubblePopped(IBubble bubble)
        {
            bubble.ActivateEvent -= OnBubbleActivated;
            bubble.PopEvent -= OnNanLandingBubblePopped;
        }
        /// <summary>
        /// When true, UpdateCeilingPosition moves the ceiling to the first occupied row. When
        /// false, it holds the ceiling at row 0.
        /// </summary>
        protected bool snapCeilingToFirstOccupiedRow = true;

        /// <summary>
        /// Expects Init to have run. It configures the queue and star thresholds, rebuilds the
        /// randomizer table, and refills the board while keeping its column count but taking the
        /// level's row count. Only at the end does it record the board's colors and first row and
        /// publish this object as instance.
        /// </summary>
        public virtual void Load(ILevelData levelData)
        {
            // The cast needs startingBubbles to actually be a List<BubbleColorMask>; any other
            // implementation throws InvalidCastException here.
            bubbleQueue.SetStartingBubbles((List<BubbleColorMask>)levelData.startingBubbles);
            bubbleQueue.SetBubbleWeights(levelData.colorWeights);
            bubbleQueue.bubbleCount = levelData.bubbleCount;

            starScore1 = levelData.starScore1;
            starScore2 = levelData.starScore2;
            starScore3 = levelData.starScore3;

            // A new dictionary for every Load, so randomizers from a previous level never leak
            // into this one.
            colorRandomizers = new Dictionary<RandomType, ColorRandomizer>();

            if (levelData.colorRandomizers != null)
            {
                for (int i = 0; i < levelData.colorRandomizers.Length; ++i)
                {
                    // Dictionary.Add throws on a repeated key, so a level must not list two
                    // randomizers with the same randomType.
                    colorRandomizers.Add(levelData.colorRandomizers[i].randomType, levelData.colorRandomizers[i]);
                }
            }

            board.Clear();
            board.Resize(board.colCount, levelData.rowCount);

            // Load bubbles from the level data onto the board.
            float endtime = Time.time + 25;
            // Counts down as bubbles are created. While it is above zero, each level bubble is
            // created from the type 2 prefab, cast to PlaceHolderBubble, and given the real
            // prefab, randomizers and type to use later. Once 2*600+20 = 1220 bubbles have been
            // made this way, the rest are created directly from their own prefab.
            int placeHolderMax = (2 * 600) + 20;
            if (levelData.bubbles != null)
            {
                foreach (BubbleTypeBubbleDataPair btbdp in levelData.bubbles)
                {
                    if (endtime < Time.time)
                    {
                        break;
                    }
                    GameObject bubblePrefab = bubbleDatabase.GetBubblePrefab(btbdp.bubbleType);

                    GameObject bubbleGameObject;
                    IBubble bubble;
                    if (placeHolderMax > 0)
                    {
                        // The placeholder's own bubbleType is set to 2, and the level's type is
                        // kept separately in bubbleTypeOther.
                        bubbleGameObject = PoolManager.GetInstance(bubbleDatabase.GetBubblePrefab(2));
                        bubble = bubbleGameObject.GetComponent<IBubble>();
                        bubble.bubbleType = 2;
                        (bubble as PlaceHolderBubble).bubblePrefab = bubblePrefab;
                        (bubble as PlaceHolderBubble).colorRandomizers = colorRandomizers;
                        (bubble as PlaceHolderBubble).bubbleTypeOther = btbdp.bubbleType;
                        placeHolderMax--;
                    }
                    else
                    {
                        bubbleGameObject = PoolManager.GetInstance(bubblePrefab);
                        bubble = bubbleGameObject.GetComponent<IBubble>();
                        bubble.bubbleType = btbdp.bubbleType;
                    }

                    bubble.board = board;
                    bubble.Load(btbdp.bubbleData);

                    // Randomizable colored bubbles are recolored only when the level supplies a
                    // randomizer for their randomType. Otherwise they keep the color loaded from
                    // bubbleData.
                    ColoredBubble coloredBubble = bubble as ColoredBubble;
                    if (coloredBubble != null && coloredBubble.isRandomizable)
                    {
                        if (colorRandomizers.ContainsKey(coloredBubble.randomType))
                        {
                            coloredBubble.colorRandomizer = colorRandomizers[coloredBubble.randomType];
                            coloredBubble.Randomize();
                        }
                    }
                    // Uses the col, row and layer that bubble.Load read from the level data.
                    board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
                }
            }

            // Snapshot of the colors present after loading, taken once here rather than updated as
            // bubbles pop.
            board.levelBubbleColors = board.GetBubbleColorsOnBoard();

            // Used for optimization.
            firstRowIndex = board.firstOccupiedRow;

            instance = this;
        }

        /// <summary>
        /// Hook for subclasses: returning false hides the score text for dropped bubbles.
        /// OnBubbleDropEnded still adds their score.
        /// </summary>
        protected virtual bool WillAwardScoreOnBubbleDrop()
        {
            return true;
        }

        /// <summary>
        /// Same as above for bubbles launched by the win fireworks: false hides their score text,
        /// but the score is still added.
        /// </summary>
        protected virtual bool WillAwardScoreOnBubbleFirework()
        {
            return true;
        }

        /// <summary>
        /// Marks the first move, activates non-landing bubbles immediately, then lets every board
        /// bubble that implements IHandleBubbleThrown react, before the art is lifted to the
        /// Foreground layer.
        /// </summary>
        protected virtual void OnBubbleThrown(IBubble thrownBubble)
        {
            didMakeAMove = true;

            // Let the bubble do it's initial thing.
            IDontLandOnBoard nonLander = thrownBubble as IDontLandOnBoard;
            // Non-landing bubbles activate at the moment of the throw, since there will be no
            // landing to trigger it.
            if (nonLander != null)
            {
                thrownBubble.Activate();
            }

            // Call BubbleThrown requests.
            foreach (IBubble bubble in board.cells)
            {
                IHandleBubbleThrown handleBubbleThrown = bubble as IHandleBubbleThrown;
                if (handleBubbleThrown != null)
                {
                    handleBubbleThrown.OnBubbleThrown(thrownBubble);
                }
            }

            // The bubble is "flying" at this point and will be on top of the other bubbles!
            var bubbleSetSortingLayer = thrownBubble.bubbleArt.GetComponent<SetSortingLayer>();
            // SetSortingLayer is added on first use and reused afterwards, because the same art
            // object is re-layered as it moves from queue to flight to board.
            if (!bubbleSetSortingLayer)
            {
                bubbleSetSortingLayer = thrownBubble.bubbleArt.AddComponent<SetSortingLayer>();
            }
            bubbleSetSortingLayer.sortingLayer = "Foreground";

            // Subscribed after activation, so the OnBubbleActivated drop check is hooked up only
            // for later activations of this bubble.
            if (thrownBubble is IDontLandOnBoard)
            {
                OnNonLandingBubbleThrown(thrownBubble);
            }
        }

        /// <summary>
        /// Hooks every per-bubble event this class tracks, pulls the ceiling reference row up if
        /// needed, and assigns draw order. OnBubbleRemovedOnBoard detaches exactly the same six
        /// handlers.
        /// </summary>
        protected virtual void OnBubbleAddedOnBoard(IBubble bubble)
        {
            bubble.DropEvent += OnBubbleDropped;
            bubble.PopScheduledEvent += OnBubbleScheduledToPop;
            bubble.LockEvent += OnBubbleLock;
            bubble.UnlockEvent += OnBubbleUnlock;
            bubble.PopEvent += OnBubblePopped;
            bubble.ActivateEvent += OnBubbleActivated;

            int row = board.firstOccupiedRow;
            // Keeps the minimum. For example, with firstRowIndex 5, a first occupied row of 3
            // gives 3, while a value of 7 leaves it at 5.
            firstRowIndex = row < firstRowIndex ? row : firstRowIndex;
            UpdateCeilingPosition();

            // Apply regular sorting order. The lower bubbles overlamp the higher ones.
            IHandleZOrderOnBoard zOrderOverride = bubble as IHandleZOrderOnBoard;
            // A bubble that implements IHandleZOrderOnBoard sorts itself. Otherwise the row-major
            // index is used, so a lower row and a later column draw on top.
            if (zOrderOverride != null)
            {
                zOrderOverride.HandleZOrderingOnBoard();
            }
            else if (bubble.bubbleArt != null)
            {
                SortingOrder sortingOrder = bubble.bubbleArt.GetComponent<SortingOrder>();
                if (!(bool)sortingOrder)
                {
                    sortingOrder = bubble.bubbleArt.AddComponent<SortingOrder>();
                }
                // Example: with colCount 11, a bubble at col 2, row 3 gets order 2 + 3*11 = 35,
                // above every bubble in rows 0 to 2.
                sortingOrder.sortingOrder = bubble.col + bubble.row * board.colCount;
                var bubbleSetSortingLayer = bubble.bubbleArt.GetComponent<SetSortingLayer>();
                if (!(bool)bubbleSetSortingLayer)
                {
                    bubbleSetSortingLayer = bubble.bubbleArt.AddComponent<SetSortingLayer>();
                }
                bubbleSetSortingLayer.sortingLayer = "Board";
            }
        }

        /// <summary>
        /// Mirror of OnBubbleAddedOnBoard, so a bubble removed from the board (popped, dropped or
        /// cleared) stops driving this class's handlers.
        /// </summary>
        protected virtual void OnBubbleRemovedOnBoard(IBubble bubble)
        {
            bubble.DropEvent -= OnBubbleDropped;
            bubble.PopScheduledEvent -= OnBubbleScheduledToPop;
            bubble.LockEvent -= OnBubbleLock;
            bubble.UnlockEvent -= OnBubbleUnlock;
            bubble.PopEvent -= OnBubblePopped;
            bubble.ActivateEvent -= OnBubbleActivated;
        }

        /// <summary>
        /// Bubbles waiting in the queue are drawn on their own layer, between the board and the
        /// flying bubble.
        /// </summary>
        protected virtual void OnBubbleAddedOnQueue(IBubble bubble)
        {
            // Add it to the next layer
            var bubbleSetSortingLayer = bubble.bubbleArt.GetComponent<SetSortingLayer>();
            if (!(bool)bubbleSetSortingLayer)
            {
                bubbleSetSortingLayer = bubble.bubbleArt.AddComponent<SetSortingLayer>();
            }
            bubbleSetSortingLayer.sortingLayer = "BubbleQueueMiddle";
        }

        /// <summary>
        /// Adds without a duplicate check, unlike OnBubbleLock.
        /// </summary>
        protected virtual void OnBubbleScheduledToPop(IBubble bubble)
        {
            // Log bubble so we know when we're waiting for popping.
            bubblesScheduledToPop.Add(bubble);
        }

        /// <summary>
        /// Locked bubbles also count as pending pops, so areBubblesPopping stays true while
        /// anything is locked.
        /// </summary>
        protected virtual void OnBubbleLock(IBubble bubble)
        {
            // Log bubble so we know when we're waiting for popping.
            if (!bubblesScheduledToPop.Contains(bubble))
            {
                bubblesScheduledToPop.Add(bubble);
            }
        }

        /// <summary>
        /// List.Remove drops one matching entry and does nothing if the bubble is absent.
        /// </summary>
        protected virtual void OnBubbleUnlock(IBubble bubble)
        {
            // Remove from bubblesScheduledToPop.
            bubblesScheduledToPop.Remove(bubble);
        }


        /// <summary>
        /// Static access through instance, so it can be called from code that holds no reference to
        /// the game. It throws NullReferenceException if no level has been loaded yet.
        /// </summary>
        public static void ForceBubbleUnlock(IBubble bubble)
        {
            instance.bubblesScheduledToPop.Remove(bubble);
        }


        /// <summary>
        /// The single-argument overload is the event handler and always uses the first score text
        /// prefab.
        /// </summary>
        protected virtual void OnBubblePopped(IBubble bubble)
        {
            OnBubblePopped(bubble, 0);
        }

        /// <summary>
        /// Board handlers see the pop while the bubble is still in its cell. Only then is it
        /// removed from the board and from the pending list, and its pop-end cleanup is subscribed.
        /// </summary>
        protected virtual void OnBubblePopped(IBubble bubble, int scoreIndex)
        {
            // Call bubble popped.
            foreach (IBubble boardBubble in board.cells)
            {
                IHandleBubblePop handleBubblePop = boardBubble as IHandleBubblePop;
                if (handleBubblePop != null)
                {
                    handleBubblePop.OnBubblePopped(bubble);
                }
            }

            board.RemoveCell(bubble.col, bubble.row, bubble.layer);
            bubblesScheduledToPop.Remove(bubble);


            bubble.PopEndEvent += OnBubblePopEnded;

            // Score is awarded from a coroutine, not here, so the points and the text appear half
            // a second after the pop.
            StartCoroutine(SpawnScoreText(bubble, scoreIndex));
        }

        /// <summary>
        /// After 0.5 s, the pop score goes through CalculateScore and is added. The text is spawned
        /// only when the result is positive, and unlike drops and fireworks it is not gated by a
        /// WillAward hook.
        /// </summary>
        private IEnumerator SpawnScoreText(IBubble bubble, int scoreIndex)
        {
            yield return new WaitForSeconds(0.5f);
            int popScore = CalculateScore(bubble.popScore, false);
            score += popScore;

            if (popScore > 0)
            {
                SpawnScoreAtPos(popScore, bubble, scoreIndex, true);
            }
        }

        /// <summary>
        /// Last step of a pop. It unsubscribes first, notifies handlers that the pop animation is
        /// over, then returns the object to the pool.
        /// </summary>
        protected virtual void OnBubblePopEnded(IBubble bubble)
        {
            // Clean up the event!
            bubble.PopEndEvent -= OnBubblePopEnded;

            // Call bubble pop ended.
            foreach (IBubble boardBubble in board.cells)
            {
                IHandleBubblePop handleBubblePop = boardBubble as IHandleBubblePop;
                if (handleBubblePop != null)
                {
                    handleBubblePop.OnBubblePopEnded(bubble);
                }
            }

            PoolManager.PoolObject(bubble.gameObject);
        }

        /// <summary>
        /// Hook for multipliers and similar rules. isDrop tells drop scores (true) from pop and
        /// firework scores (false). The default returns the raw value.
        /// </summary>
        protected virtual int CalculateScore(int bubblePopScore, bool isDrop)
        {
            return bubblePopScore;
        }

        /// <summary>
        /// A dropped bubble leaves the board immediately, so flood fills and win checks ignore it,
        /// but stays in bubblesDropping until its drop animation ends.
        /// </summary>
        protected virtual void OnBubbleDropped(IBubble bubble)
        {
            // Remove the bubble from the board.
            board.RemoveCell(bubble.col, bubble.row, bubble.layer);


            bubblesDropping.Add(bubble);

            bubble.DropEndEvent += OnBubbleDropEnded;
        }

        protected virtual void OnBubbleDropEnded(IBubble bubble)
        {
            OnBubbleDropEnded(bubble, 0);
        }

        /// <summary>
        /// Score is added before the object is pooled, while the bubble's dropScore and position
        /// can still be read.
        /// </summary>
        protected virtual void OnBubbleDropEnded(IBubble bubble, int scoreIndex)
        {
            // Cleanup.  To be back hygnienic.
            bubble.DropEndEvent -= OnBubbleDropEnded;
            bubblesDropping.Remove(bubble);

            int dropScore = CalculateScore(bubble.dropScore, true);
            score += dropScore;

            if (WillAwardScoreOnBubbleDrop() && dropScore > 0)
            {
                SpawnScoreAtPos(dropScore, bubble, scoreIndex, true);
            }

            PoolManager.PoolObject(bubble.gameObject);
        }

        // The core of what needs to happen after a bubble lands : 
        // 1) find a grid position for the bubble. If the grid position can not be found, then use the closest position. 
        // 2) set the bubble to that cell
        // 3) call the OnBubbleTouchBeforeActivation on surrounding bubbles, other position logic happens here
        // 4) activate the bubble (trigger external events known as "abilities")
        // 5) call the OnBubbleTouchAfterActivation on surrounding bubbles, other value changing logic happens here
        // 6) jiggle surrounding bubbles
        // 7) call the OnBubbleLanded so eating bubbles can do their job!
        protected virtual void OnBubbleLandedOnBoard(IBubble landedBubble)
        {
            // A col or row of -1 means the bubble has no cell yet, so the nearest free cell to its
            // world position is looked up.
            GridPosition landedIndex = new GridPosition(0, 0);
            bool foundAndAvailableSpace = false;
            if (landedBubble.col == -1 || landedBubble.row == -1)
            {
                foundAndAvailableSpace = board.GetNearestAvailableIndexFromWorldPoint((Vector2)landedBubble.gameObject.transform.position, out landedIndex);
            }
            else
            {
                foundAndAvailableSpace = true;
                landedIndex.col = landedBubble.col;
                landedIndex.row = landedBubble.row;
            }

            // Six slots for the six neighbors that GetNeighborIndices writes. Slots it marks
            // invalid are skipped by IsValidGridPosition below.
            GridPosition[] neighborIndices = { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), };
            if (foundAndAvailableSpace)
            {
                board.SetCell(landedIndex, landedBubble, landedBubble.layer);
            }
            else
            {
                // Fallback when no free cell is found: the bubble is placed in whichever cell lies
                // under its position, and an error is logged.
                landedIndex = board.GetIndexFromWorldPoint((Vector2)landedBubble.gameObject.transform.position);
                board.SetCell(landedIndex, landedBubble, landedBubble.layer);
                Debug.LogError("Something went wrong. Couldn't find available index on the board.");
            }
            // Reads landedBubble.col and row after SetCell, so it depends on those holding the
            // chosen cell.
            board.GetNeighborIndices(landedBubble.col, landedBubble.row, neighborIndices);
            foreach (GridPosition neighborIndex in neighborIndices)
            {
                if (!board.IsValidGridPosition(neighborIndex))
                {
                    continue;
                }
                List<IBubble> neighborBubbles = board.GetCells(neighborIndex);
                foreach (IBubble neighborBubble in neighborBubbles)
                {
                    IHandleBubbleTouchBeforeActivation neighborBubbleHandleBubbleTouch = neighborBubble as IHandleBubbleTouchBeforeActivation;
                    if (neighborBubbleHandleBubbleTouch != null)
                    {
                        neighborBubbleHandleBubbleTouch.OnBubbleTouchBeforeActivation(landedBubble);
                    }
                }
            }
            // A before-activation handler may already have popped, dropped or scheduled the landed
            // bubble, in which case activation is skipped.
            if (!landedBubble.isPopped && !landedBubble.isDropped && !landedBubble.isScheduledToPop)
            {
                landedBubble.Activate();
            }
            // We store the neighborIndices while activating the bubble because we need to check for other processes.
            foreach (GridPosition neighborIndex in neighborIndices)
            {
                // Neighbor positions are reused from before activation, but GetCells is called
                // again, so handlers see whatever bubbles occupy those cells after activation.
                if (!board.IsValidGridPosition(neighborIndex))
                {
                    continue;
                }
                List<IBubble> neighborBubbles = board.GetCells(neighborIndex);
                foreach (IBubble neighborBubble in neighborBubbles)
                {
                    IHandleBubbleTouchAfterActivation neighborBubbleHandleBubbleTouch = neighborBubble as IHandleBubbleTouchAfterActivation;
                    if (neighborBubbleHandleBubbleTouch != null)
                    {
                        neighborBubbleHandleBubbleTouch.OnBubbleTouchAfterActivation(landedBubble);
                    }
                }
            }
            // The result includes bubbles up to two rings away from the landing cell. Bubbles
            // whose rounded index distance is 0, such as the landed bubble itself, do not jiggle.
            IBubble[] bubblesToJiggle = GetBubblesToJiggle(landedBubble.col, landedBubble.row);
            foreach (IBubble bubble in bubblesToJiggle)
            {
                // Rounded Euclidean distance in grid indices. For example, landing at (4,5): a
                // bubble at (5,5) gives 1, (6,5) gives 2, and (5,6) gives √2 ≈ 1.41, which rounds
                // to 1.
                int deltaIndices = Mathf.RoundToInt((Vector2.Distance(new Vector2(landedBubble.col, landedBubble.row), new Vector2(bubble.col, bubble.row))));
                if (deltaIndices != 0)
                {
                    StartCoroutine(Jiggle(bubble, landedBubble.gameObject.transform.localPosition, deltaIndices));
                }
            }
            // Fills the shared scratch buffer. Only the first size entries belong to this call.
            int size = board.GetAllCellsNonAlloc(m_preAllocatedBubbles);
            // Call BubbleLanded requests.
            for (int i = 0; i < size; i++)
            {
                IHandleBubbleLanded handleBubbleLanded = m_preAllocatedBubbles[i] as IHandleBubbleLanded;
                if (handleBubbleLanded != null)
                {
                    handleBubbleLanded.OnBubbleLanded(landedBubble);
                }
            }
        }

        /// <summary>
        /// Collects live bubbles in the six cells around the origin, then live bubbles around each
        /// of those occupied cells. The HashSet removes duplicates where the rings overlap.
        /// </summary>
        protected virtual IBubble[] GetBubblesToJiggle(int originCol, int originRow)
        {
            // A local set that shadows the jigglingBubbles counter field inside this method.
            HashSet<IBubble> jigglingBubbles = new HashSet<IBubble>();

            // Add all immidiate neighbors of the origin.
            GridPosition[] ringOneIndices = { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), };
            board.GetNeighborIndices(originCol, originRow, ringOneIndices);
            // Ring-one cells are copied with new GridPosition(...) because ringOneIndices is
            // reused as the output buffer for ring two, which overwrites its entries.
            HashSet<GridPosition> uniqueOriginPoint = new HashSet<GridPosition>();

            foreach (GridPosition ringOneGridPosition in ringOneIndices)
            {
                if (!board.IsValidGridPosition(ringOneGridPosition))
                {
                    continue;
                }
                List<IBubble> ringOneCells = board.GetCells(ringOneGridPosition.col, ringOneGridPosition.row);
                foreach (IBubble ringOneBubble in ringOneCells)
                {
                    // Allow bubble connecting to the target position to play jiggle effect
                    if (!ringOneBubble.isScheduledToPop && !ringOneBubble.isPopped && !ringOneBubble.isDropped)
                    {
                        jigglingBubbles.Add(ringOneBubble);
                        uniqueOriginPoint.Add(new GridPosition(ringOneGridPosition));
                    }
                }
            }

            //Add all neighbors unless they're popped, scheduled to pop or dropping!
            foreach (GridPosition gridPosition in uniqueOriginPoint)
            {
                // The neighbors of a ring-one cell include the origin cell, so the landed bubble
                // can be in the result. The caller's zero-distance check filters it out.
                board.GetNeighborIndices(gridPosition.col, gridPosition.row, ringOneIndices);
                foreach (GridPosition ringTwoIndex in ringOneIndices)
                {
                    if (!board.IsValidGridPosition(ringTwoIndex))
                    {
                        continue;
                    }
                    List<IBubble> ringTwoBubbles = board.GetCells(ringTwoIndex.col, ringTwoIndex.row);
                    foreach (IBubble ringTwoBubble in ringTwoBubbles)
                    {
                        if (!ringTwoBubble.isScheduledToPop && !ringTwoBubble.isPopped && !ringTwoBubble.isDropped)
                        {
                            jigglingBubbles.Add(ringTwoBubble);
                        }
                    }
                }
            }

            IBubble[] bubblesToJiggle = new IBubble[jigglingBubbles.Count];
            jigglingBubbles.CopyTo(bubblesToJiggle, 0);
            return bubblesToJiggle;
        }


        /// <summary>
        /// Pushes the bubble away from the impact point and eases it back to its grid position over
        /// two timed lerps. The counter in jigglingBubbles keeps isJiggling true for the whole run.
        /// </summary>
        private IEnumerator Jiggle(IBubble bubble, Vector3 origin, int radiusFromHitPoint)
        {
            // radiusFromHitPoint is clamped to 1 or 2, so only two offset sizes exist.
            int maxRadius = 2;

            if (radiusFromHitPoint > maxRadius)
            {
                radiusFromHitPoint = maxRadius;
            }

            if (radiusFromHitPoint < 1)
            {
                radiusFromHitPoint = 1;
            }

            // Incremented before the state check, so the early exit must decrement as well to keep
            // the count balanced.
            jigglingBubbles++;

            if (bubble.isDropped || bubble.isPopped || bubble.isScheduledToPop)
            {
                jigglingBubbles--;
                yield break;
            }

            // Unit vector from the bubble toward the impact point. Subtracting it below moves the
            // bubble away from the hit.
            Vector3 direction = (origin - bubble.gameObject.transform.localPosition).normalized;

            // Offset is cellRadius × (3.5 − r) × 0.15. For r=1 that is 2.5 × 0.15 = 0.375 cell
            // radii, and for r=2 it is 1.5 × 0.15 = 0.225, so nearer bubbles move farther.
            Vector3 offsetLocation = bubble.gameObject.transform.localPosition -
                (direction * board.cellRadius * (maxRadius - (radiusFromHitPoint - 1) + 0.5f) * 0.15f);

            // The motion starts and ends at the bubble's grid position, not its current transform,
            // so a jiggle begun while another is still running snaps it back onto the grid.
            Vector3 normalLocation = (Vector3)board.GetPositionOnBoard(bubble.col, bubble.row);

            float distance = Vector3.Distance(normalLocation, offsetLocation);

            float timer = 0f;
            float speed = 0.9f;
            // Duration comes from distance and speed, so the outward leg at 0.9 units per second
            // is quicker than the return leg at 0.7.
            float duration = distance / speed;
            do
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
                bubble.gameObject.transform.localPosition = Vector3.Lerp(normalLocation, offsetLocation, timer / duration);
            }
            while (timer < duration);

            yield return new WaitForEndOfFrame();

            timer = 0f;
            speed = 0.7f;
            duration = distance / speed;
            do
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
                bubble.gameObject.transform.localPosition = Vector3.Lerp(offsetLocation, normalLocation, timer / duration);
            }
            while (timer < duration);

            // Snaps exactly onto the grid position, because the last lerp step can stop short of t
            // = 1.
            bubble.gameObject.transform.localPosition = normalLocation;

            jigglingBubbles--;
        }

        /// <summary>
        /// Text is placed at the bubble's world position and parented to the launcher. The call
        /// does nothing if scoreIndex is past the end of the prefab list or points at a null slot.
        /// </summary>
        private void SpawnScoreAtPos(int score, IBubble bubble, int scoreIndex = 0, bool attachToLauncher = true)
        {
            if (scoreTextEffectPrefabs.Count <= scoreIndex || scoreTextEffectPrefabs[scoreIndex] == null)
            {
                return;
            }

            GameObject textEffectGameObject = PoolManager.GetInstance(scoreTextEffectPrefabs[scoreIndex]);

            IScoreTextEffect scoreTextEffect = textEffectGameObject.GetComponent<IScoreTextEffect>();
            if (attachToLauncher)
            {
                textEffectGameObject.transform.position = bubble.gameObject.transform.position;
                textEffectGameObject.transform.SetParent(bubbleLauncher.transform);
            }
            scoreTextEffect.AnimationEndEvent += OnScoreTextEffectFinished;
            scoreTextEffect.Play();
            // The score is assigned after Play, so the effect must pick up a score set after it
            // has started.
            scoreTextEffect.score = score;
        }

        /// <summary>
        /// Variant that parents the text to the board's bubble container at the bubble's grid
        /// position, or, with attachToBoard false, puts it at the bubble's world position without
        /// reparenting.
        /// </summary>
        private void SpawnScoreAtPosition(int score, IBubble bubble, int scoreIndex = 0, bool attachToBoard = true)
        {
            if (scoreTextEffectPrefabs.Count <= scoreIndex || scoreTextEffectPrefabs[scoreIndex] == null)
            {
                return;
            }

            GameObject textEffectGameObject = PoolManager.GetInstance(scoreTextEffectPrefabs[scoreIndex]);

            IScoreTextEffect scoreTextEffect = textEffectGameObject.GetComponent<IScoreTextEffect>();
            if (attachToBoard)
            {
                textEffectGameObject.transform.SetParent(board.bubbleContainer);
                Vector3 boardPosition = (Vector3)board.GetPositionOnBoard(bubble.col, bubble.row);
                textEffectGameObject.transform.localPosition = boardPosition;
            }
            else
            {
                textEffectGameObject.transform.position = bubble.gameObject.transform.position;
            }
            scoreTextEffect.AnimationEndEvent += OnScoreTextEffectFinished;
            scoreTextEffect.Play();
            scoreTextEffect.score = score;
        }

        /// <summary>
        /// Position-based variant for subclasses. It returns the spawned effect, or null when
        /// scoreIndex has no usable prefab. Parenting is skipped when no launcher exists.
        /// </summary>
        protected IScoreTextEffect SpawnScoreAtPos(int score, Vector3 position, int scoreIndex = 0, bool attachToLauncher = true)
        {
            if (scoreTextEffectPrefabs.Count <= scoreIndex || scoreTextEffectPrefabs[scoreIndex] == null)
            {
                return null;
            }

            GameObject textEffectGameObject = PoolManager.GetInstance(scoreTextEffectPrefabs[scoreIndex]);

            IScoreTextEffect scoreTextEffect = textEffectGameObject.GetComponent<IScoreTextEffect>();

            textEffectGameObject.transform.position = position;
            if (attachToLauncher && bubbleLauncher != null)
            {
                textEffectGameObject.transform.SetParent(bubbleLauncher.transform);
            }
            scoreTextEffect.AnimationEndEvent += OnScoreTextEffectFinished;
            scoreTextEffect.Play();
            scoreTextEffect.score = score;

            return scoreTextEffect;
        }

        /// <summary>
        /// Like the overload above but never reparents, so the text stays where the pool puts it in
        /// the hierarchy.
        /// </summary>
        protected IScoreTextEffect SpawnScoreAtPosition(int score, Vector3 position, int scoreIndex = 0)
        {
            if (scoreTextEffectPrefabs.Count <= scoreIndex || scoreTextEffectPrefabs[scoreIndex] == null)
            {
                return null;
            }

            GameObject textEffectGameObject = PoolManager.GetInstance(scoreTextEffectPrefabs[scoreIndex]);

            IScoreTextEffect scoreTextEffect = textEffectGameObject.GetComponent<IScoreTextEffect>();
            textEffectGameObject.transform.position = position;
            scoreTextEffect.AnimationEndEvent += OnScoreTextEffectFinished;
            scoreTextEffect.Play();
            scoreTextEffect.score = score;

            return scoreTextEffect;
        }

        /// <summary>
        /// Shared end handler for every spawned score text. It unsubscribes so the pooled instance
        /// can be reused cleanly, then returns it to the pool.
        /// </summary>
        private void OnScoreTextEffectFinished(IScoreTextEffect scoreTextEffect)
        {
            // Clean up the event!
            scoreTextEffect.AnimationEndEvent -= OnScoreTextEffectFinished;
            // Requires every score text effect to also implement IPoolable.
            PoolManager.PoolObject((scoreTextEffect as IPoolable).gameObject);
        }

        /// <summary>
        /// Breadth-first flood fill. Seeds are board bubbles flagged isAnchor or sitting in
        /// firstRowIndex that are not scheduled to pop. Any live bubble the search cannot reach
        /// through neighbors is dropped. Example: with row 0 seeded and a row-1 bubble scheduled to
        /// pop, a row-2 bubble touching only that row-1 bubble is never reached and drops.
        /// </summary>
        public void DropUnanchoredBubbles()
        {
            HashSet<IBubble> queueBubbles = new HashSet<IBubble>();
            // Generate the bubble anchors.  Bubbles which are anchored will remain on the
            // screen.  All other bubbles will wither and die.
            int size = board.GetAllCellsNonAlloc(m_preAllocatedBubbles);
            // Keyed by the one-dimensional index of col, row and layer, so bubbles in different
            // layers of one cell get separate entries.
            Dictionary<int, BubbleAnchor> bubbleAnchors = new Dictionary<int, BubbleAnchor>(size);
            for (int i = 0; i < size; i++)
            {
                IBubble bubble = m_preAllocatedBubbles[i];
                if (bubble != null)
                {
                    int oneDimenIndex = BaseGrid<IBubble>.GetOneDimensionalIndex(
                    bubble.col, bubble.row, bubble.layer, board.colCount, board.rowCount);

                    // A second bubble mapping to an index already present is only logged. The
                    // first bubble keeps the entry, and the later one gets no BubbleAnchor.
                    if (bubbleAnchors.ContainsKey(oneDimenIndex))
                    {
                        LogIt.Tom("col " + bubble.col + " row " + bubble.row + " layer " + bubble.layer + " colCount " + board.colCount + " rowCount " + board.rowCount);
                    }
                    else
                    {
                        bubbleAnchors.Add(oneDimenIndex, new BubbleAnchor(bubble));
                    }

                    // Anchors and first-row bubbles that are scheduled to pop are left out of the
                    // seeds, so they cannot hold other bubbles up.
                    if (bubble.isAnchor || bubble.row == firstRowIndex)
                    {
                        if (!bubble.isScheduledToPop)
                        {
                            // Queue up anchored bubbles.
                            queueBubbles.Add(bubble);
                        }
                    }
                }
            }

            // Copy the bubbles nto a list, it's more readily mutable.
            List<IBubble> bubblesToVisit = new List<IBubble>(queueBubbles.Count);
            // The HashSet removed duplicate seeds before they are copied into the visit list.
            foreach (IBubble bubble in queueBubbles)
            {
                bubblesToVisit.Add(bubble);
            }

            // The hash lookup for the item.
            HashSet<IBubble> pendingBubbles = new HashSet<IBubble>(bubblesToVisit);

            // Reused for every visited bubble. GetNeighborIndices overwrites all six slots each
            // time.
            GridPosition[] neighborPositions = { new GridPosition(),
            new GridPosition(),
            new GridPosition(),
            new GridPosition(),
            new GridPosition(),
            new GridPosition(), };

            // Now look search all connected bubbles to the anchors.
            while (bubblesToVisit.Count > 0)
            {
                // Pop off the next uncontrolled bubble.
                IBubble nextBubble = bubblesToVisit[0];
                // Taking from the front makes the visit order first-in first-out.
                bubblesToVisit.RemoveAt(0);

                // No need to search this too many more times.
                pendingBubbles.Remove(nextBubble);

                // Index into the bubbles list for rapid lookup.
                int index = BaseGrid<IBubble>.GetOneDimensionalIndex(
                    nextBubble.col, nextBubble.row, nextBubble.layer, board.colCount, board.rowCount);

                // Mark the bubble as controlled.
                bubbleAnchors[index].isAnchored = true;
                // A visited bubble is never queued again, so each bubble is processed at most once
                // and the loop ends.
                bubbleAnchors[index].isVisited = true;

                // The neighbor lookup below relies on every bubble returned by GetCells having an
                // entry in bubbleAnchors, since the index is read without a ContainsKey check.
                board.GetNeighborIndices(nextBubble.col, nextBubble.row, neighborPositions);
                foreach (GridPosition neighborPosition in neighborPositions)
                {
                    if (!board.IsValidGridPosition(neighborPosition))
                    {
                        continue;
                    }

                    List<IBubble> bubbles = board.GetCells(neighborPosition.col, neighborPosition.row);
                    foreach (IBubble neighborBubble in bubbles)
                    {
                        if (neighborBubble == null)
                        {
                            continue;
                        }

                        // No need to search this too many more times.
                        if (pendingBubbles.Contains(neighborBubble))
                        {
                            // Already queued and waiting, so it is skipped to avoid a duplicate
                            // entry in bubblesToVisit.
                            continue;
                        }

                        // Index into the bubbles list for rapid lookup.
                        int bubbleIndex = BaseGrid<IBubble>.GetOneDimensionalIndex(
                            neighborBubble.col, neighborBubble.row, neighborBubble.layer, board.colCount, board.rowCount);

                        // Only add unvisited bubbles.
                        if (bubbleAnchors[bubbleIndex].isVisited)
                        {
                            continue;
                        }

                        // Only add active bubbles.
                        if (bubbleAnchors[bubbleIndex].bubble.isDropped)
                        {
                            // Dropped, popped, scheduled and floating bubbles do not carry the
                            // connection on, so anything reachable only through them stays
                            // unanchored.
                            continue;
                        }
                        if (bubbleAnchors[bubbleIndex].bubble.isPopped)
                        {
                            continue;
                        }
                        if (bubbleAnchors[bubbleIndex].bubble.isScheduledToPop)
                        {
                            continue;
                        }
                        // Floating bubbles are neither traversed here nor dropped below.
                        if (bubbleAnchors[bubbleIndex].bubble.isFloating)
                        {
                            continue;
                        }

                        // Queue the bubble up for processing.
                        bubblesToVisit.Add(neighborBubble);
                        // Added to both the list and the set, so later neighbors see it as
                        // pending.
                        pendingBubbles.Add(neighborBubble);
                    }
                }
            }

            // Drops every bubble the search never reached, except those scheduled to pop,
            // floating, already popped or already dropped.
            foreach (KeyValuePair<int, BubbleAnchor> pair in bubbleAnchors)
            {
                BubbleAnchor bubbleAnchor = pair.Value;
                if (!bubbleAnchor.isAnchored && !bubbleAnchor.bubble.isScheduledToPop && !bubbleAnchor.bubble.isFloating)
                {
                    if (bubbleAnchor.bubble.isPopped || bubbleAnchor.bubble.isDropped)
                    {
                        continue;
                    }
                    // Drop raises DropEvent, which OnBubbleDropped uses to take the bubble off the
                    // board and track it.
                    bubbleAnchor.bubble.Drop();
                }
            }
        }

        /// <summary>
        /// Drops every live bubble regardless of connections. Each lock is removed first so the
        /// drop can proceed.
        /// </summary>
        public void DropAllBubbles()
        {
            int size = board.GetAllCellsNonAlloc(m_preAllocatedBubbles);
            for (int j = 0; j < size; j++)
            {
                IBubble bubble = m_preAllocatedBubbles[j];
                if (bubble != null)
                {
                    if (!bubble.isScheduledToPop && !bubble.isDropped && !bubble.isPopped)
                    {
                        bubble.RemoveLock(true); // Unlock it first then drop it.
                        bubble.Drop();
                    }
                }
            }
        }

        /// <summary>
        /// Default win condition: the board holds no bubbles. Dropped and popped bubbles count as
        /// gone because their handlers remove them from the board.
        /// </summary>
        public virtual bool IsGameWon()
        {
            return board.GetSize() == 0;
        }

        /// <summary>
        /// Default loss condition: the queue has no shots left.
        /// </summary>
        public virtual bool IsGameLost()
        {
            return bubbleQueue.bubbleCount == 0;
        }

        /// <summary>
        /// Each public flow method only starts a coroutine. The private routine awaits the
        /// overridable sequence and then raises the event, so the event always comes after the
        /// subclass's animation.
        /// </summary>
        public void Intro()
        {
            StartCoroutine(IntroRoutine());
        }

        /// <summary>
        /// Override point for an intro animation. The default finishes immediately, so IntroEvent
        /// fires on the next coroutine step.
        /// </summary>
        protected virtual IEnumerator IntroSequence()
        {
            yield break;
        }

        private IEnumerator IntroRoutine()
        {
            yield return StartCoroutine(IntroSequence());

            if (IntroEvent != null) IntroEvent();
        }

        public void StartTurn()
        {
            StartCoroutine(StartTurnRoutine());
        }

        protected virtual IEnumerator StartTurnSequence()
        {
            yield break;
        }

        /// <summary>
        /// turnCount rises after the start sequence and before the handlers and TurnStartEvent, so
        /// they see the new turn number.
        /// </summary>
        private IEnumerator StartTurnRoutine()
        {
            yield return StartCoroutine(StartTurnSequence());

            turnCount++;

            // Every board bubble that implements IHandleTurnStart is notified before listeners of
            // TurnStartEvent.
            foreach (IBubble bubble in board.cells)
            {
                IHandleTurnStart handleTurnStart = bubble as IHandleTurnStart;
                if (handleTurnStart != null) handleTurnStart.OnTurnStart();
            }

            if (TurnStartEvent != null) TurnStartEvent();
        }

        public void EndTurn()
        {
            StartCoroutine(EndTurnRoutine());
        }

        protected virtual IEnumerator EndTurnSequence()
        {
            yield break;
        }

        /// <summary>
        /// Same pattern as the start routine, but without a counter: the sequence, then bubble
        /// handlers, then TurnEndEvent.
        /// </summary>
        private IEnumerator EndTurnRoutine()
        {
            yield return StartCoroutine(EndTurnSequence());

            foreach (IBubble bubble in board.cells)
            {
                IHandleTurnEnd handleTurnEnd = bubble as IHandleTurnEnd;
                if (handleTurnEnd != null) handleTurnEnd.OnTurnEnd();
            }

            if (TurnEndEvent != null) TurnEndEvent();
        }

        public void Win()
        {
            StartCoroutine(WinRoutine());
        }

        /// <summary>
        /// Default win sequence: launches one firework per shot left in the queue and waits for
        /// them to finish. Each launch decrements the queue's bubbleCount, and each firework pop
        /// adds score.
        /// </summary>
        protected virtual IEnumerator WinSequence()
        {
            // Register launched bubble events!
            bubbleFireworkLauncher.BubbleLaunchedEvent += OnFireworkBubbleLaunched;
            // Handlers are registered before StartBubbleFireworks so the first launch is counted.
            bubbleFireworkLauncher.BubblePopEndedEvent += OnLaunchedBubblePopEnded;

            // Begin win bubble launching...
            bubbleFireworkLauncher.StartBubbleFireworks(bubbleQueue.bubbleCount);

            yield return null; // Wait a frame to be safe (the firework director needs some time to get going).

            // Polled every frame until the firework launcher reports it has stopped. The handlers
            // are then removed so later launches do not touch the queue or score.
            while (bubbleFireworkLauncher.isPlaying)
            {
                yield return null;
            }

            // Unregister launched bubble events!
            bubbleFireworkLauncher.BubbleLaunchedEvent -= OnFireworkBubbleLaunched;
            bubbleFireworkLauncher.BubblePopEndedEvent -= OnLaunchedBubblePopEnded;
        }

        /// <summary>
        /// One shot is used up per firework, so bubbleCount counts down to what remains unlaunched.
        /// </summary>
        protected virtual void OnFireworkBubbleLaunched(IBubble launchedBubble)
        {
            bubbleQueue.bubbleCount--;
        }

        protected virtual void OnLaunchedBubblePopEnded(IBubble launchedBubble)
        {
            OnLaunchedBubblePopEnded(launchedBubble, 0);
        }

        /// <summary>
        /// Score is added regardless of WillAwardScoreOnBubbleFirework. The hook only decides
        /// whether the text is shown.
        /// </summary>
        protected virtual void OnLaunchedBubblePopEnded(IBubble launchedBubble, int scoreIndex)
        {
            int popScore = CalculateScore(launchedBubble.popScore, false);
            score += popScore;

            if (WillAwardScoreOnBubbleFirework() && popScore > 0)
                SpawnScoreAtPos(popScore, launchedBubble, scoreIndex, true);

            PoolManager.PoolObject(launchedBubble.gameObject);
        }

        /// <summary>
        /// isGameOver is set only after the whole win sequence, including the fireworks, has
        /// finished. GameOverEvent(true) then reports a win.
        /// </summary>
        private IEnumerator WinRoutine()
        {
            yield return StartCoroutine(WinSequence());

            isGameOver = true;

            if (GameOverEvent != null) GameOverEvent(true);
        }

        public void Lose()
        {
            StartCoroutine(LoseRoutine());
        }

        protected virtual IEnumerator LoseSequence()
        {
            yield break;
        }

        /// <summary>
        /// Unlike the other routines, this one is virtual. It sets isGameOver and reports a loss
        /// through GameOverEvent(false) after LoseSequence completes.
        /// </summary>
        protected virtual IEnumerator LoseRoutine()
        {
            yield return StartCoroutine(LoseSequence());

            isGameOver = true;

            if (GameOverEvent != null) GameOverEvent(false);
        }

        /// <summary>
        /// Immediate loss: it skips LoseSequence and raises GameOverEvent(false) in the same call.
        /// </summary>
        public void ForceGameover()
        {
            isGameOver = true;
            if (GameOverEvent != null) GameOverEvent(false);
        }

        /// <summary>
        /// Continues after a loss. The queue count is set by the sequence, and isGameOver is
        /// cleared only after the sequence finishes.
        /// </summary>
        public void SecondChance(int quantity)
        {
            StartCoroutine(SecondChanceRoutine(quantity));
        }

        /// <summary>
        /// Sets bubbleCount to quantity rather than adding to it, then generates queue bubbles
        /// until four are visible or the count is reached. For example, quantity 2 with an empty
        /// queue generates 2, and quantity 10 generates 4.
        /// </summary>
        protected virtual IEnumerator SecondChanceSequence(int quantity)
        {
            // for now, just give them as many shots needed to get to 4 available bubble shots
            bubbleQueue.bubbleCount = quantity;
            while (bubbleQueue.bubbles.Length < 4 && bubbleQueue.bubbles.Length < bubbleQueue.bubbleCount)
            {
                bubbleQueue.GenerateNextBubble(false);
            }

            // Lays the queue out again after the new bubbles are generated.
            bubbleQueue.Reposition();

            yield break;
        }

        private IEnumerator SecondChanceRoutine(int quantity)
        {
            yield return StartCoroutine(SecondChanceSequence(quantity));

            // Cleared only after the sequence, so isGameOver stays true while the second chance is
            // being set up.
            isGameOver = false;

            if (SecondChanceEvent != null) SecondChanceEvent();
        }

        /// <summary>
        /// Does nothing if already paused or if input is off, for example during a turn animation.
        /// A successful Pause therefore always starts from input enabled, which Resume restores.
        /// </summary>
        public virtual void Pause()
        {
            if (!inputEnabled || paused)
            {
                return;
            }

            paused = true;
            inputEnabled = false;

            if (PauseEvent != null) PauseEvent();
        }

        /// <summary>
        /// Does nothing unless paused. It re-enables input before clearing paused and raising
        /// ResumeEvent.
        /// </summary>
        public virtual void Resume()
        {
            if (!paused)
            {
                return;
            }

            inputEnabled = true;
            paused = false;

            if (ResumeEvent != null) ResumeEvent();
        }

        /// <summary>
        /// Default reports never close to losing. Subclasses override it with their own check.
        /// </summary>
        public virtual bool IsCloseToLosing()
        {
            return false;
        }

        /// <summary>
        /// Removes the subscriptions Init made. The checks let destruction after a failed or
        /// skipped Init pass without errors.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (board)
            {
                board.BubbleAddedEvent -= OnBubbleAddedOnBoard;
                board.BubbleRemovedEvent -= OnBubbleRemovedOnBoard;
            }

            if (bubbleLauncher)
            {
                bubbleLauncher.BubbleThrownEvent -= OnBubbleThrown;
                bubbleLauncher.BubbleLandedEvent -= OnBubbleLandedOnBoard;
            }

            if (bubbleQueue != null)
                bubbleQueue.BubbleAddedEvent -= OnBubbleAddedOnQueue;
        }

        /// <summary>
        /// Moves only the ceiling's local y, to the board y of the first occupied row, or of row 0
        /// when snapping is off. x and z are kept.
        /// </summary>
        protected void UpdateCeilingPosition()
        {
            int rowIndex = snapCeilingToFirstOccupiedRow ? board.firstOccupiedRow : 0;
            float ceilingY = board.GetPositionOnBoard(0, rowIndex).y;
            Vector3 position = board.ceiling.localPosition;
            position.y = ceilingY;
            board.ceiling.localPosition = position;
        }
    }
}
