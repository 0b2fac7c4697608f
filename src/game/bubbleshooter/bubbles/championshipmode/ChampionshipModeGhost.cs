/*
 * Runs one ghost on a bubble-shooter board, a piece on board layer 3 that advances each time a
 * shot bubble lands and sits in a "house" between outings. On each landing it steps along a
 * configured direction pattern, falling back to per-direction priority lists when the target cell
 * is taken. Reaching the steal line makes it take bubbles from the launcher, and a power-pellet
 * hit while vulnerable makes it give them back. In both cases it returns home as eyes. A static
 * table shared by all ghosts reserves each ghost's destination for the current turn, and
 * OnTurnStart clears it, so ghosts moving in the same turn never pick the same cell.
 * IsReadyForTurnAdvance is false while any movement or steal coroutine runs and returns to true
 * when that coroutine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Reacts to three board callbacks: a bubble touching it before activation, turn start, and a
    /// bubble landing.
    /// </summary>
    public class ChampionshipModeGhost : BaseBubble, IHandleBubbleTouchBeforeActivation, IHandleTurnStart, IHandleBubbleLanded
    {
		public const int LAYER = 3;

        /// <summary>
        /// Movement speed in board units per second, used to derive MoveArtwork's duration before
        /// it is clamped between the two limits below. The maximum time also serves as the pause
        /// before a ghost that stole bubbles heads home, and the minimum time as the interval
        /// between returned bubbles.
        /// </summary>
        private const float GHOST_MOVE_SPEED = 3f;
        private const float GHOST_MOVE_MAX_TIME = 1.5f;
        private const float GHOST_MOVE_MIN_TIME = 0.1f;

        [SerializeField]
        private ChampionshipGhostDirections[] m_basicMovePattern;
        [SerializeField]
        private ChampionshipGhostPatternMode m_patternMode;
        [SerializeField]
        private BlockedActions[] m_blockedActions;
        [SerializeField]
        private GameObject m_artPrefabNormal;
        [SerializeField]
        private GameObject m_artPrefabVulnerable;
        [SerializeField]
        private GameObject m_artPrefabEyes;
        [SerializeField]
        private AudioDatabase m_audioDB;

        private GameObject m_artPrefabVulnerableInstance;
        private GameObject m_artPrefabEyesInstance;

        /// <summary>
        /// Maps a blocked direction to the ordered alternatives Move tries when that direction's
        /// target cell is not empty.
        /// </summary>
        private Dictionary<ChampionshipGhostDirections, List<ChampionshipGhostDirections>> m_blockedActionsDict = new Dictionary<ChampionshipGhostDirections, List<ChampionshipGhostDirections>>();
        /// <summary>
        /// -1 means no pattern position has been chosen yet, so the next UpdateIndexBasedOnMode
        /// picks a starting index.
        /// </summary>
        private int m_basicPatternIndex = -1;

        /// <summary>
        /// Art offset applied only when UseHouseOffset is set. The second offset is added for every
        /// ghost in the house.
        /// </summary>
        private Vector3 m_inHouseOffset = new Vector3(0.55f, 0f, 0f);
        private Vector3 m_inHouseOffsetForAll = new Vector3(0f, -0.33f, 0f);

        private GridPosition[] m_spawnPoint;
        /// <summary>
        /// Six-slot buffer that board.GetNeighborIndices fills. AdjustGridPositionForMoveType
        /// reuses it on every call instead of allocating.
        /// </summary>
        private GridPosition[] neighborIndices = new GridPosition[] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };
        private bool m_hasUpdatedValues = false;
        /// <summary>
        /// With the default of 999 turns, the ghost effectively never leaves the house until a
        /// caller assigns a real value.
        /// </summary>
        private int m_throwsBetween = 999;
        private bool m_isVulnerable = false;
        private bool m_isEyes = false;
        /// <summary>
        /// Counts UpdateTurn calls since the ghost last arrived home. MoveToHouse resets it to -1.
        /// </summary>
        private int m_turnTimer = -1;
        private int m_ghostReleaseIndex = -1;
        private bool m_useHouseOffset = false;
        private List<GridPosition> m_housePosition = new List<GridPosition>();
        private bool m_isInHouse = false;
        private int m_housePriorityIndex = 0;
        private int m_bubblesTaken = 0;
        private bool m_didTakeBubbles = false;
        /// <summary>
        /// Holds -1 while TakeBubblesSequence waits for a CalculateTakeAwayBubbles listener to
        /// write the real count into it.
        /// </summary>
        private int m_bubblesTakenCallback = -1;
        private bool m_isReadyForTurnAdvance = true;
        private Animator m_ghostAnimator;
        private Animator m_vulnerableAnimator;

        /// <summary>
        /// Shared by every ghost instance: it holds the destination each ghost has claimed this
        /// turn, and HasEmptySpot treats claimed cells as occupied.
        /// </summary>
        private static Dictionary<ChampionshipModeGhost, GridPosition> m_newGridPositions = new Dictionary<ChampionshipModeGhost, GridPosition>();

        public event Action<int, ChampionshipModeGhost> CalculateTakeAwayBubbles;
        public event Action<int, Vector3> TakeAwayBubblesEvent;
        public event Action WarningLevel1Event;
        public event Action WarningLevel2Event;
        public event Action DisableStealLine;
        public event Action EnableStealLine;
        public event Action EnableStealLineGhostDeath;
        public event Action<ChampionshipModeGhost> HitByBubble;
        public event Action<int> TakeBubbleEventForLauncher;

		#region public interface
		public GridPosition[] SpawnPoint
        {
            get
            {
                return m_spawnPoint;
            }
            set
            {
                m_spawnPoint = value;
            }
        }

        public int ThrowsBetween
        {
            get
            {
                return m_throwsBetween;
            }

            // Assigning a value also raises HasUpdatedValues. MoveToHouse clears that flag again.
            set
            {
                HasUpdatedValues = true;
                m_throwsBetween = value;
            }
        }

        public int TurnTimer
        {
            get
            {
                return m_turnTimer;
            }

            set
            {
                m_turnTimer = value;
            }
        }

        public int GhostReleaseIndex
        {
            get
            {
                return m_ghostReleaseIndex;
            }

            set
            {
                m_ghostReleaseIndex = value;
            }
        }

        public bool HasUpdatedValues
        {
            get
            {
                return m_hasUpdatedValues;
            }

            set
            {
                m_hasUpdatedValues = value;
            }
        }

        public ChampionshipGhostTypes MyGhostType
        {
            get
            {
                return ChampionshipGhostHelpers.GetGhostType(bubbleType);
            }
        }

        public bool IsVulnerable
        {
            get
            {
                return m_isVulnerable;
            }

            // Inside the house the flag is forced to false and no art is swapped. Otherwise the
            // art is switched only on a real change; for example, false to true shows the
            // vulnerable art and re-sorts the sprites.
            set
            {
                bool gotChanged = m_isVulnerable;
                if (IsInHouse == true)
                {
                    m_isVulnerable = false;
					gotChanged = false;
				}
                else
                {
                    m_isVulnerable = value;
                }

                if (gotChanged != m_isVulnerable)
                {
                    if (m_isVulnerable == true)
                    {
                        SetArtActive(GhostObject.Vulnerable);
                    }
                    else
                    {
                        SetArtActive(GhostObject.Normal);
                    }
                    UpdateZOrderingForMove(col, row);
                    SetIntOnAnimators("Bubbles", BubblesTaken);
                }
            }
        }

        public bool IsEyes
        {
            get
            {
                return m_isEyes;
            }

            // Swaps between eyes art and normal art only when the value actually changes, then
            // refreshes sorting and the "Bubbles" animator count.
            set
            {
                bool gotChanged = m_isEyes;
                m_isEyes = value;
                if (gotChanged != m_isEyes)
                {
                    if (m_isEyes == true)
                    {
                        SetArtActive(GhostObject.Eyes);
                    }
                    else
                    {
                        SetArtActive(GhostObject.Normal);
                    }
                    UpdateZOrderingForMove(col, row);
                    SetIntOnAnimators("Bubbles", BubblesTaken);
                }
            }
        }

        public bool UseHouseOffset
        {
            get
            {
                return m_useHouseOffset;
            }

            set
            {
                m_useHouseOffset = value;
            }
        }

        public bool IsInHouse
        {
            get
            {
                return m_isInHouse;
            }

            // On entering the house the art is shifted by the house offsets and vulnerability is
            // cleared. On leaving, the art is recentred.
            set
            {
                bool gotChanged = m_isInHouse;
                m_isInHouse = value;
                if (gotChanged != m_isInHouse)
                {
                    if (m_isInHouse == true)
                    {
                        artPlacement.localPosition = ((UseHouseOffset == true)? m_inHouseOffset : new Vector3(0f, 0f, 0f)) + m_inHouseOffsetForAll;
                        IsVulnerable = false;
                    }
                    else
                    {
                        artPlacement.localPosition = new Vector3(0f, 0f, 0f);
                    }
                }
            }
        }

        public List<GridPosition> HousePositionPriorityList
        {
            get
            {
                return m_housePosition;
            }

            set
            {
                m_housePosition = value;
            }
        }

        private int HousePriorityIndex
        {
            get
            {
                return m_housePriorityIndex;
            }

            set
            {
                m_housePriorityIndex = value;
            }
        }

        public override int layer
        {
            get
            {
                return LAYER;
            }
        }

		#endregion

		#region BaseBubble

        /// <summary>
        /// Rebuilds the fallback table from the inspector array. Dictionary.Add throws on a
        /// duplicate key, so each blockedAction may appear only once.
        /// </summary>
        public override void OnSpawn()
        {
            base.OnSpawn();
            m_blockedActionsDict.Clear();
            if (m_blockedActions.Length > 0)
            {
                foreach (BlockedActions di in m_blockedActions)
                {
                    List<ChampionshipGhostDirections> cons = new List<ChampionshipGhostDirections>();
                    foreach (ChampionshipGhostDirections action in di.actionsByPriority)
                    {
                        cons.Add(action);
                    }
                    m_blockedActionsDict.Add(di.blockedAction, cons);
                }
            }
            SetArt(m_artPrefabNormal, artPlacement);

            // The vulnerable and eyes art are fetched from the pool only once per spawn, then
            // parented under artPlacement with identity transforms so they overlay the normal art.
            if (m_artPrefabVulnerableInstance == null)
            {
                m_artPrefabVulnerableInstance = PoolManager.GetInstance(m_artPrefabVulnerable);
                m_artPrefabVulnerableInstance.gameObject.transform.parent = artPlacement;
                m_artPrefabVulnerableInstance.gameObject.transform.localPosition = Vector3.zero;
                m_artPrefabVulnerableInstance.gameObject.transform.localScale = Vector3.one;
                m_artPrefabVulnerableInstance.gameObject.transform.localRotation = Quaternion.identity;
            }
            if (m_artPrefabEyesInstance == null)
            {
                m_artPrefabEyesInstance = PoolManager.GetInstance(m_artPrefabEyes);
                m_artPrefabEyesInstance.gameObject.transform.parent = artPlacement;
                m_artPrefabEyesInstance.gameObject.transform.localPosition = Vector3.zero;
                m_artPrefabEyesInstance.gameObject.transform.localScale = Vector3.one;
                m_artPrefabEyesInstance.gameObject.transform.localRotation = Quaternion.identity;
            }
            // Keeping this flag set makes isPoppable report false, so ordinary pops do not affect
            // the ghost. It is removed through ForcePop, PopBySuper or a power pellet instead.
            isScheduledToPop = true;
            BubblesTaken = 0;
            DidTakeBubbles = false;
            IsVulnerable = false;
            // Showing the normal art is deferred until the end of the frame.
            StartCoroutine(DoActiveArtSet());
        }

        IEnumerator DoActiveArtSet()
        {
            yield return new WaitForEndOfFrame();
            SetArtActive(GhostObject.Normal);
        }
        /// <summary>
        /// Returns both extra art objects to the pool and drops the cached animators, so the
        /// getters fetch them again from the next spawn's art.
        /// </summary>
        public override void OnDespawn()
        {
            base.OnDespawn();
            PoolManager.PoolObject(m_artPrefabVulnerableInstance);
            m_artPrefabVulnerableInstance = null;
            m_vulnerableAnimator = null;
            m_ghostAnimator = null;
            PoolManager.PoolObject(m_artPrefabEyesInstance);
            m_artPrefabEyesInstance = null;
        }

        /// <summary>
        /// Intentionally empty: the ghost does not fall when bubbles are dropped.
        /// </summary>
        public override void Drop()
        {
        }

        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
        {
            ForcePop();
        }

        /// <summary>
        /// Does nothing when the ghost is poppable, and only logs an error otherwise.
        /// </summary>
        public override void Pop()
        {
            if (isPoppable == true)
            {
                return;
            }

            Debug.LogError("Pop() is called without checking for isPoppable()");
        }

        public override bool isPoppable
        {
            get
            {
                // A ghost in the house can never be popped. Outside it, the result is the inverse
                // of isScheduledToPop.
                if (IsInHouse == true)
                {
                    return false;
                }
                return !isScheduledToPop;
            }
        }
		#endregion

		#region Public Interface

		/// <summary>
		/// Has no effect unless the ghost is vulnerable. In that case it takes the
		/// give-back-and-go-home path.
		/// </summary>
		public void HitByPowerPellet()
        {
            if (IsVulnerable == true)
            {
                PopThisGhost(true);
            }
        }

        /// <summary>
        /// Called at turn start, so reservations only ever cover moves within a single turn.
        /// </summary>
        public void OnTurnStart()
        {
            m_newGridPositions.Clear();
        }

        /// <summary>
        /// Example: with ThrowsBetween 3, TurnTimer goes -1→0→1→2 after the ghost reaches home, and
        /// the third call (2 &gt;= 2) sends it out.
        /// </summary>
        public void UpdateTurn()
        {
            TurnTimer++;
            if (TurnTimer >= ((ThrowsBetween) - 1) && IsInHouse == true)
            {
                IsReadyForTurnAdvance = false;
                LeaveTheHouse();
            }
        }
        /// <summary>
        /// Restarts the direction pattern, then moves to the first spawn point that HasEmptySpot
        /// accepts, checking them in array order.
        /// </summary>
        public void LeaveTheHouse()
        {
            m_basicPatternIndex = -1;
            UpdateIndexBasedOnMode();
            IsReadyForTurnAdvance = false;
            for (int i = 0; i < SpawnPoint.Length; i++)
            {
                if (HasEmptySpot(SpawnPoint[i].col, SpawnPoint[i].row) == true)
                {
                    // The art offset is removed and the same offset is moved onto the object
                    // transform, so the ghost does not visibly jump before the move starts.
                    Vector3 currentPos = this.board.GetPositionOnBoard(new GridPosition(col, row));
                    artPlacement.localPosition = new Vector3(0f, 0f, 0f);
                    
                    base.gameObject.transform.localPosition = currentPos + ((UseHouseOffset == true) ? m_inHouseOffset : new Vector3(0f, 0f, 0f)) + m_inHouseOffsetForAll;
                    if (m_newGridPositions.ContainsKey(this) == false)
                    {
                        m_newGridPositions.Add(this, new GridPosition(SpawnPoint[i]));
                    }
                    else
                    {
                        m_newGridPositions[this] = new GridPosition(SpawnPoint[i]);
                    }
					StartCoroutine(MoveArtwork(this.board.GetPositionOnBoard(SpawnPoint[i]), SpawnPoint[i], true, false));
                    // Setting i past the end stops the loop after the first free spawn point.
                    i = SpawnPoint.Length + 1;
                }
            }
        }

        public int BubblesTakenCallback
        {
            get
            {
                return m_bubblesTakenCallback;
            }

            set
            {
                m_bubblesTakenCallback = value;
            }
        }

        public bool IsReadyForTurnAdvance
        {
            get
            {
                return m_isReadyForTurnAdvance;
            }
            private set
            {
                m_isReadyForTurnAdvance = value;
            }
        }

        /// <summary>
        /// Checks for a power-pellet pop first. Then a live bubble whose exact runtime type is
        /// PacColoredBubble or ColoredBubble (subclasses fail the Type comparison) is launched and
        /// removed 0.1 s later.
        /// </summary>
        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            HitByPowerPellet();
            if (bubble.isPopped == false && bubble.isScheduledToPop == false)
            {
                if (ReferenceEquals(bubble.GetType(), typeof(PacColoredBubble)) == true
                    || ReferenceEquals(bubble.GetType(), typeof(ColoredBubble)) == true)
                {
                    if (PacAudioManager.PacInstance != null)
                    {
                        AudioManager.instance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("BubbleHitBad"));
                    }
                    bubble.Launch();
                    bubble.SchedulePop(0.1f, true); // remove the bubble
                }
            }
        }

        /// <summary>
        /// Every landed bubble advances this ghost by one step through UpdateGhostMove.
        /// </summary>
        public virtual void OnBubbleLanded(IBubble bubble)
        {
            UpdateGhostMove();
        }

        public void ForcePop()
        {
            PopThisGhost(true);
        }
        #endregion

        #region MOVEMENT

        /// <summary>
        /// true is the power-pellet path: any stolen bubbles are returned and the ghost goes home
        /// as eyes. false is the steal-line path, where the ghost waits, turns into eyes and goes
        /// home.
        /// </summary>
        private void PopThisGhost(bool fromPowerPellet)
        {
            if (fromPowerPellet)
            {
                if (HitByBubble != null)
                {
                    HitByBubble(this);
                }

                // Vulnerability is cleared before eyes are set, so the last art swap leaves the
                // eyes art showing.
                IsVulnerable = false;
                IsEyes = true;
                if (EnableStealLineGhostDeath != null)
                {
                    EnableStealLineGhostDeath();
                }
                StartCoroutine(GiveBubblesBackThenMoveToHouse());
            }
            else
            {
                StartCoroutine(TakeBubblesSequenceEnd());
            }
        }

        /// <summary>
        /// Picks the first free house cell, reserves it, glides there over a fixed 0.5 s, and then
        /// updates the board cell and its own col/row.
        /// </summary>
        private IEnumerator MoveToHouse()
        {
            CalculateHousePriorityIndex();
            int houseIndex = HousePriorityIndex;
            List<GridPosition> housePosition = new List<GridPosition>(HousePositionPriorityList);
            if (m_newGridPositions.ContainsKey(this) == false)
            {
                m_newGridPositions.Add(this, new GridPosition(housePosition[houseIndex]));
            }
            else
            {
                m_newGridPositions[this] = new GridPosition(housePosition[houseIndex]);
            }
            // -1 makes the house countdown restart from zero on the next UpdateTurn.
            TurnTimer = -1;
            HasUpdatedValues = false;
            AudioManager.instance.PlaySoundEffect(m_audioDB.GetAudioClip("ghostRegenerate"));
            Vector2 endBoardPosition = board.GetPositionOnBoard(housePosition[houseIndex].col, housePosition[houseIndex].row);
            Vector3 startPos = this.gameObject.transform.localPosition;
            Vector3 endPos = new Vector3(endBoardPosition.x, endBoardPosition.y, this.gameObject.transform.localPosition.z)
                + ((UseHouseOffset == true) ? m_inHouseOffset : new Vector3(0f, 0f, 0f)) + m_inHouseOffsetForAll;
            float timer = 0f;
            float duration = 0.5f;
            BubblesTaken = 0;
            SetIntOnAnimators("Bubbles", BubblesTaken);
            do
            {
                yield return new WaitForEndOfFrame();
                this.gameObject.transform.localPosition = Vector3.Lerp(startPos, endPos, timer / duration);
                timer += Time.deltaTime;
            }
            while (timer < duration);
            // RemoveCell must run while col/row still hold the old cell. They are reassigned only
            // after SetCell.
            board.RemoveCell(col, row, LAYER);
            board.SetCell(housePosition[houseIndex], this, LAYER);
            UpdateZOrderingForMove(housePosition[houseIndex].col, housePosition[houseIndex].row);
            col = housePosition[houseIndex].col;
            row = housePosition[houseIndex].row;
            // Entering the house also clears vulnerability, and clearing IsEyes brings back the
            // normal art.
            IsInHouse = true;
            IsEyes = false;
            DidTakeBubbles = false;
        }

        /// <summary>
        /// Returns the index of the first empty house cell in priority order, or the last index
        /// when none is empty. The list must be non-empty for MoveToHouse to index it.
        /// </summary>
        private void CalculateHousePriorityIndex()
        {
            int returnIndex = HousePositionPriorityList.Count - 1;
            for (int i = 0; i < HousePositionPriorityList.Count; i++)
            {
                if (HasEmptySpot(HousePositionPriorityList[i].col, HousePositionPriorityList[i].row) == true)
                {
                    returnIndex = i;
                    i = HousePositionPriorityList.Count + 1;
                }
            }
            HousePriorityIndex = returnIndex;
        }

        /// <summary>
        /// A second call after a steal skips straight to the go-home sequence. Otherwise the timing
        /// for, for example, 3 bubbles is 0.6 s, then three 0.2 s steal steps, then 0.5 s, about
        /// 1.7 s in total.
        /// </summary>
        private IEnumerator TakeBubblesSequence()
        {
            if (DidTakeBubbles == true)
            {
                StartCoroutine(TakeBubblesSequenceEnd());
                yield break;
            }
            if (PacAudioManager.PacInstance != null)
            {
                AudioManager.instance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("GhostSuck"));
            }
            DidTakeBubbles = true;
            IsReadyForTurnAdvance = false;
            if (DisableStealLine != null)
            {
                DisableStealLine();
            }
            BubblesTaken = 0;
            BubblesTakenCallback = -1;
            // When a listener exists, it must write the real count into BubblesTakenCallback.
            // After 60 frames without a reply, the count falls back to the type's default so the
            // loop ends.
            if (CalculateTakeAwayBubbles != null)
            {
                CalculateTakeAwayBubbles(ChampionshipGhostHelpers.GetBubbleStole(MyGhostType), this);
                int crashGuard = 60;
                do
                {
                    yield return new WaitForEndOfFrame();
                    crashGuard--;
                    if (crashGuard < 0)
                    {
                        BubblesTakenCallback = ChampionshipGhostHelpers.GetBubbleStole(MyGhostType);
                    }
                }
                while (BubblesTakenCallback == -1);
                BubblesTaken = BubblesTakenCallback;
            }
            else
            {
                BubblesTaken = ChampionshipGhostHelpers.GetBubbleStole(MyGhostType);
            }
            SetIntOnAnimators("Bubbles", BubblesTaken);
            if (TakeBubbleEventForLauncher != null)
            {
                TakeBubbleEventForLauncher(BubblesTaken);
            }
            yield return new WaitForSeconds(0.6f);
            for (int i = 0; i < BubblesTaken; i++)
            {
                SetBoolOnAnimators("Steal", true);
                if (TakeAwayBubblesEvent != null)
                {
                    // Each event moves a single bubble, so listeners receive a count of 1 per
                    // call.
                    TakeAwayBubblesEvent(1, this.transform.position);
                }
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(0.5f);
            if (TakeBubbleEventForLauncher != null)
            {
                // A count of 0 tells the launcher that the steal display is over.
                TakeBubbleEventForLauncher(0);
            }
            IsReadyForTurnAdvance = true;
        }

        /// <summary>
        /// Re-enables the steal line, pauses GHOST_MOVE_MAX_TIME (1.5 s), turns into eyes and walks
        /// home. Turn advance stays blocked until the walk ends.
        /// </summary>
        private IEnumerator TakeBubblesSequenceEnd()
        {
            IsReadyForTurnAdvance = false;
            if (EnableStealLine != null)
            {
                EnableStealLine();
            }
            yield return new WaitForSeconds(GHOST_MOVE_MAX_TIME);
            IsEyes = true;
            yield return StartCoroutine(MoveToHouse());
            IsReadyForTurnAdvance = true;
        }

        /// <summary>
        /// Sends the launcher a negative count, for example -2 for two stolen bubbles. After 0.6 s
        /// it fires one -1 event per bubble at 0.1 s intervals, then goes home.
        /// </summary>
        private IEnumerator GiveBubblesBackThenMoveToHouse()
        {
            IsReadyForTurnAdvance = false;
            if (BubblesTaken > 0)
            {
                if (TakeBubbleEventForLauncher != null)
                {
                    TakeBubbleEventForLauncher(-BubblesTaken);
                }
                int bubblesToReturn = BubblesTaken;
                BubblesTaken = 0;
                SetIntOnAnimators("Bubbles", BubblesTaken);
                yield return new WaitForSeconds(0.6f);
                for (int i = 0; i < bubblesToReturn; i++)
                {
                    if (TakeAwayBubblesEvent != null)
                    {
                        TakeAwayBubblesEvent(-1, this.transform.position);
                    }
                    yield return new WaitForSeconds(GHOST_MOVE_MIN_TIME);
                }
            }
            yield return StartCoroutine(MoveToHouse());
            if (TakeBubbleEventForLauncher != null)
            {
                TakeBubbleEventForLauncher(0);
            }
            IsReadyForTurnAdvance = true;
        }

		#endregion

		#region Movement Private Methods

		/// <summary>
		/// The first call after a reset starts at 0, or at a random index. On later calls random
		/// mode rerolls and looping mode advances, while indexUntilBlocked keeps its index until
		/// HandleIndexUpdateBasedOnBlocker moves it.
		/// </summary>
		private void UpdateIndexBasedOnMode()
        {
            if (m_basicPatternIndex == -1)
            {
                switch (m_patternMode)
                {
                    case ChampionshipGhostPatternMode.randomIndex:
                        DoRandomIndexRoll();
                        break;
                    case ChampionshipGhostPatternMode.looping:
                    case ChampionshipGhostPatternMode.indexUntilBlocked:
                        m_basicPatternIndex = 0;
                        break;
                }
            }
            else
            {
                switch (m_patternMode)
                {
                    case ChampionshipGhostPatternMode.randomIndex:
                        DoRandomIndexRoll();
                        break;
                    case ChampionshipGhostPatternMode.looping:
                        AdvanceIndex();
                        break;
                    case ChampionshipGhostPatternMode.indexUntilBlocked:
                        break;
                }
            }
        }

        /// <summary>
        /// Wraps to 0 at the end; for example, a 3-entry pattern gives 0,1,2,0.
        /// </summary>
        private void AdvanceIndex()
        {
            m_basicPatternIndex++;
            if (m_basicPatternIndex >= m_basicMovePattern.Length)
            {
                m_basicPatternIndex = 0;
            }
        }

        private void DoRandomIndexRoll()
        {
            // The integer overload of Random.Range excludes its upper bound, so the result is
            // always a valid pattern index.
            m_basicPatternIndex = UnityEngine.Random.Range(0, m_basicMovePattern.Length);
        }

        /// <summary>
        /// Only indexUntilBlocked moves on to the next pattern entry when the preferred cell is
        /// taken.
        /// </summary>
        private void HandleIndexUpdateBasedOnBlocker()
        {
            switch (m_patternMode)
            {
                case ChampionshipGhostPatternMode.randomIndex:
                case ChampionshipGhostPatternMode.looping:
                    break;
                case ChampionshipGhostPatternMode.indexUntilBlocked:
                    AdvanceIndex();
                    break;
            }
        }

        /// <summary>
        /// shouldTakeBubbles may also become true here when the chosen cell lies on or below the
        /// steal line.
        /// </summary>
        private void Move(bool shouldTakeBubbles)
        {
            UpdateIndexBasedOnMode();
            ChampionshipGhostDirections moveDirection = m_basicMovePattern[m_basicPatternIndex];
            // In the tutorial, the ghost whose type is blinky always moves downTwo, whatever its
            // pattern says.
            if (DoTutorialSpecialCase == true &&MyGhostType == ChampionshipGhostTypes.blinky)
            {
                moveDirection = ChampionshipGhostDirections.downTwo;
            }
            if (moveDirection != ChampionshipGhostDirections.doNothing)
            {
                GridPosition newIndex = new GridPosition(col, row);
                newIndex = AdjustGridPositionForMoveType(newIndex.col, newIndex.row, moveDirection);
                if (HasEmptySpot(newIndex.col, newIndex.row) == false)
                {
                    HandleIndexUpdateBasedOnBlocker();
                    bool foundAMatch = false;
                    if (m_blockedActionsDict.ContainsKey(moveDirection) == true)
                    {
                        // Fallbacks are tried in priority order, each one from the ghost's current
                        // cell. doNothing entries are skipped, and the first empty target wins.
                        for (int i = 0; i < m_blockedActionsDict[moveDirection].Count; i++)
                        {
                            newIndex = new GridPosition(col, row);
                            if (m_blockedActionsDict[moveDirection][i] != ChampionshipGhostDirections.doNothing)
                            {
                                newIndex = AdjustGridPositionForMoveType(newIndex.col, newIndex.row, m_blockedActionsDict[moveDirection][i]);
                                if (HasEmptySpot(newIndex.col, newIndex.row) == true)
                                {
                                    moveDirection = m_blockedActionsDict[moveDirection][i];
                                    foundAMatch = true;
                                    break;
                                }
                            }
                        }
                    }
                    // With no usable fallback, the ghost stays put this turn.
                    if (foundAMatch == false)
                    {
                        moveDirection = ChampionshipGhostDirections.doNothing;
                    }
                }
                if (moveDirection != ChampionshipGhostDirections.doNothing)
                {
                    if (IsStealLineOrBelow(newIndex.row) == true)
                    {
                        shouldTakeBubbles = true;
                    }
                    // The destination is reserved before the animation starts, so other ghosts
                    // moving this turn see it as taken.
                    if (m_newGridPositions.ContainsKey(this) == false)
                    {
                        m_newGridPositions.Add(this, new GridPosition(newIndex));
                    }
                    else
                    {
                        m_newGridPositions[this] = new GridPosition(newIndex);
                    }
                    base.gameObject.transform.localPosition = this.board.GetPositionOnBoard(new GridPosition(col, row));
					StartCoroutine(MoveArtwork(board.GetPositionOnBoard(newIndex), newIndex, false, shouldTakeBubbles));
                }
            }
        }

        /// <summary>
        /// Diagonal moves take slot 4 or slot 3 of the board's neighbour list, and downTwo adds two
        /// rows. The result is clamped to the steal-line row; for example, with the steal line at
        /// 12, row 13 becomes 12.
        /// </summary>
        private GridPosition AdjustGridPositionForMoveType(int col, int row, ChampionshipGhostDirections moveDirection)
        {
            GridPosition gridPosition = new GridPosition(col, row);
            board.GetNeighborIndices(gridPosition, neighborIndices);
            switch (moveDirection)
            {
                case ChampionshipGhostDirections.downLeft:
                    gridPosition.col = neighborIndices[4].col;
                    gridPosition.row = neighborIndices[4].row;
                    break;
                case ChampionshipGhostDirections.downRight:
                    gridPosition.col = neighborIndices[3].col;
                    gridPosition.row = neighborIndices[3].row;
                    break;
                case ChampionshipGhostDirections.downTwo:
                    gridPosition.row = gridPosition.row + 2;
                    break;
            }

            if (GetStealLineRow <= gridPosition.row)
            {
                gridPosition.row = GetStealLineRow;
            }

            // warning signals
            if (GetStealLineRow - 2 <= gridPosition.row && WarningLevel1Event != null)
            {
                WarningLevel1Event();
            }

            if (GetStealLineRow - 1 <= gridPosition.row && WarningLevel2Event != null)
            {
                WarningLevel2Event();
            }

            return gridPosition;
        }

        /// <summary>
        /// duration = clamp(distance/3, 0.1, 1.5); for example, 1.2 units takes 0.4 s and 6 units
        /// is capped at 1.5 s. The board cell changes only after the glide ends.
        /// </summary>
        private IEnumerator MoveArtwork(Vector2 endBoardPosition, GridPosition newGridPosition, bool isMovingOutOfHouse, bool shouldTakeBubbles)
        {
            IsReadyForTurnAdvance = false;
            UpdateZOrderingForMove(newGridPosition.col, newGridPosition.row);
            Vector3 startPos = this.gameObject.transform.localPosition;
            Vector3 endPos = new Vector3(endBoardPosition.x, endBoardPosition.y, this.gameObject.transform.localPosition.z);
            float distance = Vector3.Distance(startPos, endPos);
            float timer = 0f;
            float duration = Mathf.Clamp(distance / GHOST_MOVE_SPEED, GHOST_MOVE_MIN_TIME, GHOST_MOVE_MAX_TIME);
            do
            {
                yield return new WaitForEndOfFrame();
                this.gameObject.transform.localPosition = Vector3.Lerp(startPos, endPos, timer / duration);
                timer += Time.deltaTime;
            }
            while (timer < duration);

            board.RemoveCell(col, row, LAYER);
            board.SetCell(newGridPosition, this, LAYER);
            col = newGridPosition.col;
            row = newGridPosition.row;
            if (isMovingOutOfHouse == true)
            {
                // Clearing IsInHouse here recentres the art, matching the offset LeaveTheHouse
                // moved onto the transform.
                IsInHouse = false;
            }
            if (shouldTakeBubbles == true)
            {
                StartCoroutine(TakeBubblesSequence());
            }
            else
            {
                IsReadyForTurnAdvance = true;
            }
        }

		#endregion

		#region Helpers

		/// <summary>
		/// Odd rows hold one column fewer; for example, with colCount 11, even rows allow 0..10 and
		/// odd rows 0..9. A cell counts as empty only if layer 3 holds nothing there and no ghost,
		/// this one included, has reserved it this turn.
		/// </summary>
		private bool HasEmptySpot(int col, int row)
        {
            int maxCol = ((row % 2 == 0) ? board.colCount - 1 : board.colCount - 2);
            if (col < 0 || col > maxCol)
            {
                return false;
            }
            IBubble targetCell = board.GetCell(col, row, LAYER);
            if (targetCell != null)
            {
                return false;
            }
            if (m_newGridPositions.Count > 0)
            {
                foreach (GridPosition tempGridPos in m_newGridPositions.Values)
                {
                    if (tempGridPos.col == col && tempGridPos.row == row)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

		#endregion

		#region Ghost Stuff

        /// <summary>
        /// Sorting order is col + row * colCount + 1, so lower rows draw above higher ones; for
        /// example, col 3, row 2 with colCount 10 gives 24. All three art objects get the same
        /// value and the "Board" sorting layer, and any missing component is added.
        /// </summary>
        private void UpdateZOrderingForMove(int newCol, int newRow)
        {
            SortingOrder sortingOrderComponent = this.bubbleArt.GetComponent<SortingOrder>();
            if (!sortingOrderComponent)
            {
                sortingOrderComponent = this.bubbleArt.AddComponent<SortingOrder>();
            }

            sortingOrderComponent.sortingOrder = newCol + newRow * this.board.colCount + 1;
			// eyes
			sortingOrderComponent = m_artPrefabEyesInstance.GetComponent<SortingOrder>();
			if (!sortingOrderComponent)
			{
				sortingOrderComponent = m_artPrefabEyesInstance.AddComponent<SortingOrder>();
			}

			sortingOrderComponent.sortingOrder = newCol + newRow * this.board.colCount + 1;

			// vulnerable
			sortingOrderComponent = m_artPrefabVulnerableInstance.GetComponent<SortingOrder>();
			if (!sortingOrderComponent)
			{
				sortingOrderComponent = m_artPrefabVulnerableInstance.AddComponent<SortingOrder>();
			}

			sortingOrderComponent.sortingOrder = newCol + newRow * this.board.colCount + 1;

			SetSortingLayer setSortingLayerComponent = this.bubbleArt.GetComponent<SetSortingLayer>();
            if (!setSortingLayerComponent)
            {
                setSortingLayerComponent = this.bubbleArt.AddComponent<SetSortingLayer>();
            }

            setSortingLayerComponent.sortingLayer = "Board";
			// eyes
			setSortingLayerComponent = m_artPrefabEyesInstance.GetComponent<SetSortingLayer>();
			if (!setSortingLayerComponent)
			{
				setSortingLayerComponent = m_artPrefabEyesInstance.AddComponent<SetSortingLayer>();
			}

			setSortingLayerComponent.sortingLayer = "Board";

			// vulnerable
			setSortingLayerComponent = m_artPrefabVulnerableInstance.GetComponent<SetSortingLayer>();
			if (!setSortingLayerComponent)
			{
				setSortingLayerComponent = m_artPrefabVulnerableInstance.AddComponent<SetSortingLayer>();
			}

			setSortingLayerComponent.sortingLayer = "Board";
		}

		#endregion

		#region StealLine Utility

		private bool IsStealLineOrBelow(int thisRow)
        {
            if (GetStealLineRow <= thisRow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The steal line sits at the board's lowest occupied row, but never above maxRowsOnScreen;
        /// for example, lastOccupiedRow 8 with maxRowsOnScreen 11 gives 11.
        /// </summary>
        private int GetStealLineRow
        {
            get
            {
                int stealLineRow = board.lastOccupiedRow;
                if (stealLineRow < board.maxRowsOnScreen)
                {
                    stealLineRow = board.maxRowsOnScreen;
                }
                return stealLineRow;
            }
        }

        private int BubblesTaken
        {
            get
            {
                return m_bubblesTaken;
            }

            set
            {
                m_bubblesTaken = value;
            }
        }

		#endregion

		#region StealLine Pop and Ghost Mechanics

        private bool DidTakeBubbles
        {
            get
            {
                return m_didTakeBubbles;
            }

            set
            {
                m_didTakeBubbles = value;
            }
        }

        /// <summary>
        /// Looked up lazily from the current normal art. OnDespawn clears the cache.
        /// </summary>
        private Animator GhostAnimator
        {
            get
            {
                if (m_ghostAnimator == null)
                {
                    m_ghostAnimator = bubbleArt.GetComponentInChildren<Animator>();
                }
                return m_ghostAnimator;
            }
        }

        private Animator VulnerableAnimator
        {
            get
            {
                if (m_vulnerableAnimator == null)
                {
                    m_vulnerableAnimator = m_artPrefabVulnerableInstance.GetComponentInChildren<Animator>();
                }
                return m_vulnerableAnimator;
            }
        }

        private void SetIntOnAnimators(string intName, int value)
        {
            if (GhostAnimator != null)
            {
                GhostAnimator.SetInteger(intName, value);
            }
            if (VulnerableAnimator != null)
            {
                VulnerableAnimator.SetInteger(intName, value);
            }
        }

        /// <summary>
        /// Unlike SetIntOnAnimators, this sets the value only on the normal ghost's animator.
        /// </summary>
        private void SetBoolOnAnimators(string boolName, bool value)
        {
            if (GhostAnimator != null)
            {
                GhostAnimator.SetBool(boolName, value);
            }
        }

        /// <summary>
        /// Called once per landed bubble. A ghost that stole last turn goes home. A free ghost
        /// already on the steal line goes home, one row above it moves and steals, and any other
        /// moves normally. Ghosts in the house or showing eyes do nothing.
        /// </summary>
        private void UpdateGhostMove()
        {
            if (DidTakeBubbles == true)
            {
                PopThisGhost(false);
            }
            else if (IsInHouse == false && IsEyes == false)
            {
                if (IsStealLineOrBelow(row) == true)
                {
                    PopThisGhost(false);
                }
                else if (IsStealLineOrBelow(row + 1) == true)
                {
                    Move(true);
                }
                else
                {
                    Move(false);
                }
            }
        }

		#endregion

		#region Visuals

		private enum GhostObject
        {
            Normal = 0,
            Vulnerable,
            Eyes
        }

		/// <summary>
		/// Art is shown by placing it at the origin and hidden by parking it at (-900,-900,-900),
		/// not by deactivating it. artPlacement is also re-offset to match the current house state.
		/// </summary>
		private void SetArtActive(GhostObject whichOne)
        {
            if (IsInHouse == true)
            {
                artPlacement.localPosition = ((UseHouseOffset == true) ? m_inHouseOffset : new Vector3(0f, 0f, 0f)) + m_inHouseOffsetForAll;
            }
            else
            {
                artPlacement.localPosition = new Vector3(0f, 0f, 0f);
            }
            if (whichOne == GhostObject.Normal)
            {
                bubbleArt.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            else
            {
                bubbleArt.transform.localPosition = new Vector3(-900f, -900f, -900f);
            }

            if (whichOne == GhostObject.Vulnerable)
            {
                m_artPrefabVulnerableInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            else
            {
                m_artPrefabVulnerableInstance.transform.localPosition = new Vector3(-900f, -900f, -900f);
            }
            if (whichOne == GhostObject.Eyes)
            {
                m_artPrefabEyesInstance.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            else
            {
                m_artPrefabEyesInstance.transform.localPosition = new Vector3(-900f, -900f, -900f);
            }
        }

		#endregion

		#region Tutorial Special Case

        public bool DoTutorialSpecialCase
        {
            get
            {
                return m_doTutorialSpecialCase;
            }

            set
            {
                m_doTutorialSpecialCase = value;
            }
        }

        private bool m_doTutorialSpecialCase = false;
		#endregion


		/// <summary>
		/// One fallback rule: if the target of blockedAction is taken, Move tries actionsByPriority
		/// in order.
		/// </summary>
		[Serializable]
        public struct BlockedActions
        {
            public ChampionshipGhostDirections blockedAction;
            public ChampionshipGhostDirections[] actionsByPriority;
        }
    }
}
