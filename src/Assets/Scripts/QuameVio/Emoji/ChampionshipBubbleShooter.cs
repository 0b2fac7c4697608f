/*
 * Runs a bubble shooter level whose rows are split into segments that are played one after
 * another, with ghosts that steal bubbles from the player's count in championship mode. Load
 * builds every level bubble into a per-segment list and onto the board. ShowIntroPopup then hides
 * them all, spawns the ghosts and shows segment 0. Each later segment is loaded by
 * LoadNextSegment, which clears the board, runs the HUD wipe and places the next segment's
 * bubbles. After each turn, EndTurnForceWait advances the ghosts and waits for them; steals are
 * capped by a budget shared by all ghosts. Ghost vulnerability is recomputed whenever the active
 * bubble or the super state changes, and win and loss depend on the current segment index and the
 * remaining bubble count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    using UnityEngine;
    public class ChampionshipBubbleShooter : FoodBubbleShooter
    {
        public event Action SegmentLoadedEvent;
        public event Action TriggerHUDWipeSequence;

        /// <summary>
        /// House cells in row 0, columns 3 to 6, in the order a ghost tries them; the left list is
        /// the right list reversed, and the two center lists start from the middle columns in
        /// opposite orders.
        /// </summary>
        private static readonly GridPosition[] PRIORITY_POINTS_RIGHT = new GridPosition[4] { new GridPosition(3, 0), new GridPosition(4, 0), new GridPosition(5, 0), new GridPosition(6, 0) };
        private static readonly GridPosition[] PRIORITY_POINTS_LEFT = new GridPosition[4] { new GridPosition(6, 0), new GridPosition(5, 0), new GridPosition(4, 0), new GridPosition(3, 0) };
        private static readonly GridPosition[] PRIORITY_POINTS_CENTER_1 = new GridPosition[4] { new GridPosition(4, 0), new GridPosition(5, 0), new GridPosition(3, 0), new GridPosition(6, 0) };
        private static readonly GridPosition[] PRIORITY_POINTS_CENTER_2 = new GridPosition[4] { new GridPosition(5, 0), new GridPosition(4, 0), new GridPosition(6, 0), new GridPosition(3, 0) };

        /// <summary>
        /// Cells a ghost is released toward, chosen by UpdateGhosts from the side its release
        /// setting names; the single-cell center entry is given only to blinky.
        /// </summary>
        private static readonly GridPosition[] RELEASE_POINTS_LEFT = new GridPosition[2] { new GridPosition(2, 0), new GridPosition(1, 0)};
        private static readonly GridPosition[] RELEASE_POINTS_CENTER = new GridPosition[2] { new GridPosition(4, 1), new GridPosition(5, 1)};
        private static readonly GridPosition[] RELEASE_POINTS_CENTER_BLINKY = new GridPosition[1] { new GridPosition(5, 2) };
        private static readonly GridPosition[] RELEASE_POINTS_RIGHT = new GridPosition[2] { new GridPosition(8, 0), new GridPosition(9, 0) };

        /// <summary>
        /// Cells around the ghost house whose main-layer bubbles are forced to be anchors, so they
        /// stay attached when the bubbles around them are cleared.
        /// </summary>
        private static readonly GridPosition[] FORCED_ANCHOR_POSITIONS = new GridPosition[7] { new GridPosition(2, 1), new GridPosition(3, 2), new GridPosition(4, 2), new GridPosition(5, 2), new GridPosition(6, 2), new GridPosition(7, 2), new GridPosition(7, 1) };
        private static readonly GridPosition LINE_HOLDER_GHOST_BUBBLE_LOCATION = new GridPosition(7, 0);

        /// <summary>
        /// Rows per segment; it is used both to count segments and to fold a bubble's level row
        /// into a board row.
        /// </summary>
        private int segmentRowCount;
        /// <summary>
        /// Index into segments of the segment now on the board; it starts at -1, so the first
        /// NextSegment call moves it to 0.
        /// </summary>
        private int currentSegmentIndex;
        private int segmentCount;
        /// <summary>
        /// Keyed 0 to segmentCount - 1; key 0 holds the rows with the highest row numbers, which
        /// are played first.
        /// </summary>
        private Dictionary<int, List<IBubble>> segments;
        /// <summary>
        /// Bubbles added to the queue count each time a segment after the first is loaded.
        /// </summary>
        private int m_bubbleAdditions;

        private PacPopLevelData m_levelDataAsPacPop;

        private PacBoard m_boardAsPac;

        [SerializeField]
        private GameObject m_bubbleTrailEffect;

        [SerializeField]
        private GameObject m_bubbleLandInShooterEffect;

        private const int BOTTOM_LINE_FOR_CHAMPIONSHIP = 10;
        private const int BOTTOM_LINE_FOR_GHOST_ATTACK = 12;

        private Dictionary<ChampionshipGhostTypes, ChampionshipModeGhost> m_activeGhostDict = new Dictionary<ChampionshipGhostTypes, ChampionshipModeGhost>();
        /// <summary>
        /// Cleared at the start of every turn, so it only ever holds counts from the current turn.
        /// </summary>
        protected Dictionary<SuperType, int> m_popsDropThisTurn = new Dictionary<SuperType, int>();

        /// <summary>
        /// Bubble count left after ghost steals this turn; it is reset to the queue count each time
        /// a bubble lands and is reduced by each approved steal.
        /// </summary>
        private int m_bubbleChangeAfterGhostSteals;

        [SerializeField]
        private AudioDatabase m_audioDB;

        /// <summary>
        /// Subscribes to queue swaps and replacements so ghost vulnerability follows whichever
        /// bubble is loaded to fire.
        /// </summary>
        public override void Init()
        {
            base.Init();

            bubbleQueue.BubbleSwapEvent += HandleSwapEvent;
            bubbleQueue.BubbleReplacedEvent += HandleReplaceEvent;

            // -1 makes the first NextSegment skip the bubble-addition branch and land on segment
            // 0.
            this.currentSegmentIndex = -1;
            this.snapCeilingToFirstOccupiedRow = false;
        }

        /// <summary>
        /// Loads the whole level at once: every bubble is placed on the board and also filed into
        /// the segment list it belongs to; ShowIntroPopup later hides them and shows only the first
        /// segment.
        /// </summary>
        public override void Load(ILevelData levelData)
        {
            SetupSuperValues(levelData);
            this.PacPopLevelData = levelData as PacPopLevelData;

            m_levelDataAsPacPop = levelData as PacPopLevelData;

            this.segmentRowCount = m_levelDataAsPacPop.SegmentSize;

            this.segmentRowCount = BOTTOM_LINE_FOR_CHAMPIONSHIP;

            bubbleQueue.SetStartingBubbles(levelData.startingBubbles);
            bubbleQueue.SetBubbleWeights(levelData.colorWeights);
            bubbleQueue.bubbleCount = levelData.bubbleCount;

            m_bubbleAdditions = m_levelDataAsPacPop.SegmentBubbleAdditions;

            this.starScore1 = levelData.starScore1;
            this.starScore2 = levelData.starScore2;
            this.starScore3 = levelData.starScore3;

            // Keyed by random type; Dictionary.Add throws if the level data lists the same random
            // type twice.
            this.colorRandomizers = new Dictionary<global::QuameVio.BubbleShooter.RandomType, global::QuameVio.BubbleShooter.ColorRandomizer>();
            if (levelData.colorRandomizers != null)
            {
                for (int i = 0; i < levelData.colorRandomizers.Length; i++)
                {
                    this.colorRandomizers.Add(levelData.colorRandomizers[i].randomType, levelData.colorRandomizers[i]);
                }
            }

            // Rounds up so a partial block of rows still forms a segment; for example, 25 rows at
            // 10 rows per segment give 3 segments.
            this.segmentCount = Mathf.CeilToInt((float)levelData.rowCount / (float)segmentRowCount);
            this.segments = new Dictionary<int, List<IBubble>>();
            for (int i = 0; i < segmentCount; i++)
            {
                this.segments.Add(i, new List<IBubble>());
            }

            this.board.Clear();
            // The board is only one segment tall, because a single segment is on it at any time.
            this.board.Resize(this.board.colCount, this.segmentRowCount);

            m_boardAsPac = board as PacBoard;

            // For Championship Mode, we can turn on the Ghost House Visual Right here.
            if (IsChampionshipMode)
            {
                m_boardAsPac.GhostHouseVisible = true;
                m_boardAsPac.GhostKillLineAnimator.SetBool("Active", true);
                m_boardAsPac.GhostKillLineAnimator.SetInteger("State", 0);
            }

            // Then we initialize our bubbles as normal. They will be overwritten (if need be) by our GhostHouse bubbles after this.
            if (levelData.bubbles != null)
            {
                foreach (var bubbleData in levelData.bubbles)
                {
                    // find the bubble type
                    int bubbleType = bubbleData.bubbleType;
                    GameObject bubblePrefab = this.bubbleDatabase.GetBubblePrefab(bubbleType);

                    // Get our generic bubbles for the board
                    GameObject bubbleObj = PoolManager.GetInstance(bubblePrefab);
                    IBubble bubbleBase = bubbleObj.GetComponent<IBubble>();
                    bubbleBase.board = board;
                    bubbleBase.bubbleType = bubbleType;
                    bubbleBase.Load(bubbleData.bubbleData);

                    ColoredBubble colorBubble = bubbleBase as ColoredBubble;
                    if (colorBubble != null && colorBubble.isRandomizable && this.colorRandomizers.ContainsKey(colorBubble.randomType))
                    {
                        colorBubble.colorRandomizer = this.colorRandomizers[colorBubble.randomType];
                        colorBubble.Randomize();
                    }

                    this.board.SetCell(bubbleBase.col, bubbleBase.row, bubbleBase, bubbleBase.layer);

                    // Segments are counted from the bottom of the level data: with 3 segments of
                    // 10 rows, rows 20 to 29 go to index 0, rows 10 to 19 to index 1 and rows 0 to
                    // 9 to index 2.
                    int index = this.segmentCount - 1 - bubbleBase.row / this.segmentRowCount;
                    List<IBubble> segment = this.segments[index];
                    segment.Add(bubbleBase);

                    AddFoodIfFood(bubbleBase, true);
                }
            }

            // Mandates based on existing segments with low row numbers.
            if (IsChampionshipMode)
            {
                // segments.Count equals segmentCount, so these extra house visuals depend on how
                // many segments the level has; ShowIntroPopup turns both off again.
                if (this.segments.Count >= 2)
                {
                    m_boardAsPac.GhostHouseVisible2 = true;
                }

                if (this.segments.Count >= 3)
                {
                    m_boardAsPac.GhostHouseVisible3 = true;
                }
            }

            // Records the colors present across every segment, because all level bubbles are on
            // the board at this point.
            this.board.levelBubbleColors = this.board.GetBubbleColorsOnBoard();
            this.firstRowIndex = 0;
        }

        public override void ShowIntroPopup()
        {
            // Erase everything always here in Championship Mode.
            if (this.segments.Count > 0)
            {
                for (int i = 0; i < this.segments.Count; i++)
                {
                    for (int j = 0; j < segments[i].Count; j++)
                    {
                        this.segments[i][j].gameObject.SetActive(false);
                        this.board.RemoveCells(this.segments[i][j].col, this.segments[i][j].row);
                    }
                }
            }

            this.firstRowIndex = 0;

            // Ghosts are spawned before the first segment is placed; they sit on the overlay
            // layer, so the main-layer cells of the segment are left free for it.
            CreateTheGhost();

            // With currentSegmentIndex at -1, this call moves to segment 0 and places its bubbles
            // without adding any to the queue.
            this.NextSegment(false);

            // When we start the game, turn off all the extra line art for the Ghost House
            m_boardAsPac.GhostHouseVisible2 = false;
            m_boardAsPac.GhostHouseVisible3 = false;

            // The food total is reset to its maximum after the first segment has been placed.
            this.FoodCount = FoodCountMax;

            base.ShowIntroPopup();
        }

        /// <summary>
        /// A segment is clear when no food is left in it or the board is empty; IsGameWon and
        /// IsGameLost both depend on this.
        /// </summary>
        public virtual bool IsSegmentClear()
        {
            return this.FoodCountSegment <= 0 || this.board.GetSize() <= 0;
        }

        /// <summary>
        /// Returns at once; the board is cleared and the next segment placed later by the
        /// coroutine, after the waits in NextSegmentSequence. It returns false when the current
        /// segment is the last one.
        /// </summary>
        public bool LoadNextSegment()
        {
            if (this.segments.ContainsKey(currentSegmentIndex + 1))
            {
                base.StartCoroutine(this.NextSegmentRoutine());
                return true;
            }

            return false;
        }

        public override void StartGame()
        {
            // Anchor the bubbles below the ghost house so they don't drop off.
            AnchorBubblesBelowGhostHouse();
            // Anchoring runs before the base start so the forced anchors are already set when play
            // begins.
            base.StartGame();
        }

        /// <summary>
        /// Refreshes art for every segment bubble, including bubbles of segments that are hidden,
        /// and for every bubble in the launcher queue.
        /// </summary>
        public override void UpdateColorBlindMode()
        {
            if (this.segments.Count > 0)
            {
                foreach (var key in this.segments.Keys)
                {
                    if (this.segments[key].Count > 0)
                    {
                        foreach (IBubble bubble in this.segments[key])
                        {
                            if (bubble != null)
                            {
                                ColoredBubble coloredBubble = bubble as ColoredBubble;

                                if (coloredBubble != null)
                                {
                                    coloredBubble.SetBubbleArtForColorBlindMode();
                                }
                            }
                        }
                    }
                }
            }

            if (this.bubbleLauncher.bubbleQueue.bubbles.Length > 0)
            {
                foreach (IBubble bubble in this.bubbleLauncher.bubbleQueue.bubbles)
                {
                    if (bubble != null)
                    {
                        ColoredBubble coloredBubble = bubble as ColoredBubble;

                        if (coloredBubble != null)
                        {
                            coloredBubble.SetBubbleArtForColorBlindMode();
                        }
                    }
                }
            }
        }

        protected override void OnBubbleAddedOnBoard(IBubble bubble)
        {
            base.OnBubbleAddedOnBoard(bubble);

            SortingOrder sortingOrder = bubble.bubbleArt.GetComponent<SortingOrder>();
            if (sortingOrder != null)
            {
                sortingOrder.includeInactive = true;
            }
        }

        /// <summary>
        /// Runs the base turn start first, then clears the per-turn tallies and checks whether the
        /// loaded bubble makes any ghost vulnerable.
        /// </summary>
        protected override IEnumerator StartTurnSequence()
        {
            yield return StartCoroutine(base.StartTurnSequence());

            m_popsDropThisTurn.Clear();
            m_haveGhostsPoppedThisTurn = false;

            if (this.bubbleQueue.activeBubble != null)
            {
                UpdateGhostVulnerableState(this.bubbleQueue.activeBubble);
            }
        }

        /// <summary>
        /// In championship mode, a bubble in a forced anchor cell is marked as an anchor before the
        /// base handling runs, and anything landing at or below row 10 is scheduled to pop. Other
        /// modes only apply the row 12 line.
        /// </summary>
        protected override void OnBubbleLandedOnBoard(IBubble landedBubble)
        {
            if (IsChampionshipMode)
            {
                GridPosition landedPosition;
                // The target cell is looked up from the bubble's world position, because the base
                // landing handling has not run yet at this point.
                bool success = this.board.GetNearestAvailableIndexFromWorldPoint((Vector2)landedBubble.gameObject.transform.position, out landedPosition);

                if (success)
                {
                    foreach (var anchorLoc in FORCED_ANCHOR_POSITIONS)
                    {
                        if (landedPosition.col == anchorLoc.col && landedPosition.row == anchorLoc.row)
                        {
                            landedBubble.isAnchor = true;
                        }
                    }
                }

                base.OnBubbleLandedOnBoard(landedBubble);

                // The bottom line custom test for our Ghost House.
                if (landedBubble.row >= BOTTOM_LINE_FOR_CHAMPIONSHIP)
                {
                    landedBubble.SchedulePop();
                }

                // Seeds the steal budget with the count left after this shot, so
                // HandleCalculateTakeAwayBubbles caps steals against it.
                m_bubbleChangeAfterGhostSteals = bubbleQueue.bubbleCount;
            }
            else
            {
                base.OnBubbleLandedOnBoard(landedBubble);

                if (landedBubble.row >= BOTTOM_LINE_FOR_GHOST_ATTACK)
                {
                    landedBubble.SchedulePop();
                }
            }
        }

        protected override void OnBubblePopped(IBubble bubble)
        {
            base.OnBubblePopped(bubble);
        }

        protected override void OnBubbleDropped(IBubble bubble)
        {
            base.OnBubbleDropped(bubble);
        }

        /// <summary>
        /// The last routine called in Afterwards() before control is returned to the Controller. This overrides it for Championship Mode.
        /// </summary>
        protected override IEnumerator EndTurnForceWait()
        {
            
            // As we finish up our pops and drops, we can begin to calculate new values in our Ghosts.
            if (IsChampionshipMode)
            {
                UpdateGhosts();
            }

            // Then wait until the state machines for the ghosts are finished.
            if (m_activeGhostDict.Count > 0)
            {
                // Polls every 0.1 seconds until every ghost reports it is ready for the turn to
                // advance; after 1000 polls, about 100 seconds, it goes on anyway.
                bool keepGoing = true;
                int crashGuard = 1000;
                do
                {
                    crashGuard--;
                    bool foundOne = false;
                    foreach (var activeGhost in m_activeGhostDict.Keys)
                    {
                        if (!m_activeGhostDict[activeGhost].IsReadyForTurnAdvance)
                        {
                            foundOne = true;
                        }
                    }
                    keepGoing = foundOne;
                    yield return new WaitForSeconds(0.1f);
                } while (keepGoing && crashGuard > 0);
            }


            yield return StartCoroutine(base.EndTurnForceWait());
        }

        /// <summary>
        /// Clears the board and plays the wipe, then places the next segment and refreshes the
        /// obstacle swaps, in that order.
        /// </summary>
        IEnumerator NextSegmentRoutine()
        {
            yield return base.StartCoroutine(this.NextSegmentSequence());
            this.NextSegment(false);
            this.PopulateObstacleSwaps();
        }

        #region BubbleShooter Common Overrides

        /// <summary>
        /// Advances to the next segment. Past the first segment it adds m_bubbleAdditions to the
        /// queue count and tops up a short queue; it then places the segment's bubbles, fires
        /// SegmentLoadedEvent, re-applies the forced anchors and sets the ceiling art.
        /// </summary>
        private void NextSegment(bool firstTime)
        {
            FoodCountMaxSegment = 0;

            if (this.currentSegmentIndex >= 0)
            {
                int oldCount = this.bubbleQueue.bubbleCount;
                this.bubbleQueue.bubbleCount += m_bubbleAdditions;

                m_pacAnimBubbleShooterExtension.RunPacManAnimationBubblesLeftCheck(this.bubbleQueue.bubbleCount, false);

                // This one is meant to fill out the bubble queue potentially when it is empty.
                if (oldCount <= 4)
                {
                    do
                    {
                        this.bubbleQueue.GenerateNextBubble(false);
                        oldCount++;
                    } while (oldCount <= 4);
                    this.bubbleQueue.Reposition();
                }
            }

            // Must come after the addition step, which checks the old index to skip the first
            // segment.
            this.currentSegmentIndex++;

            if (!firstTime)
            {
                List<IBubble> segment = this.segments[this.currentSegmentIndex];

                // The bubbles are landing on the board physically here.
                foreach (IBubble bubble in segment)
                {
                    // Folds the level row into the one-segment board: with 10 rows per segment,
                    // level row 23 becomes board row 3.
                    bubble.row = bubble.row % this.segmentRowCount;
                    bubble.gameObject.SetActive(true);
                    this.board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
                }
            }

            this.firstRowIndex = 0;

            if (SegmentLoadedEvent != null)
            {
                SegmentLoadedEvent();
            }

            // Forced anchors are set again because the cells under the ghost house now hold the
            // new segment's bubbles.
            AnchorBubblesBelowGhostHouse();
            CreatePlaceholderGhostBubble();

            // Turn on the ceiling line art only for the last segment.
            if (currentSegmentIndex != segments.Count - 1)
            {
                m_boardAsPac.CeilingLineArtVisible = false;
            }
            else
            {
                m_boardAsPac.CeilingLineArtVisible = true;
            }
        }

        /// <summary>
        /// Clears everything left on the board before the next segment arrives, then fires the HUD
        /// wipe and waits for the pops, slide and wipe to finish.
        /// </summary>
        protected virtual IEnumerator NextSegmentSequence()
        {
            DestroyPlaceholderGhostBubble();

            // We have to destroy our line bubbles before we begin, don't let them track in a weird manner.
            IBubble[] bubbles = this.board.cells;
            foreach (IBubble bubble in bubbles)
            {
                if (bubble != null)
                {
                    MultiHitWildcardBubble possibleLineBubble = bubble as MultiHitWildcardBubble;
                    if (possibleLineBubble != null)
                    {
                        // Multi-hit wildcard bubbles are force-popped instead of going through the
                        // lock and pop steps below.
                        possibleLineBubble.ForcePop();
                    }
                    else
                    {
                        // Bubbles already scheduled to pop, dropped or popped are left alone, so
                        // no bubble is popped twice.
                        if (!bubble.isScheduledToPop && !bubble.isDropped && !bubble.isPopped)
                        {
                            // The first thing we need to do is unlock locked bubbles
                            int guardRail = 0;
                            // Removes one lock per pass until the bubble can pop; after 11 passes
                            // it logs a warning and stops, and the bubble is then popped anyway.
                            while (!bubble.isPoppable)
                            {
                                bubble.RemoveLock();
                                if (++guardRail > BOTTOM_LINE_FOR_CHAMPIONSHIP) // Something probably went wrong, let's bail so we don't crash.
                                {
                                    Debug.LogWarning("[ChampionShipBubbleShooter] Preventing a possible infinite loop with bubble: " + bubble.gameObject.name);
                                    break;
                                }
                            }

                            SuperChompBubble superChompBubble = bubble as SuperChompBubble;

                            // Super chomp bubbles are popped without activating them, so clearing
                            // the board does not set off their effect.
                            if (superChompBubble != null)
                            {
                                superChompBubble.PopWithoutActivating();
                            }
                            else
                            {
                                bubble.Pop();
                            }
                        }
                    }
                }
            }

            // Wait a little before sliding the ghost house.
            yield return new WaitForSeconds(0.01f);

            // Call our HUD Wipe event here
            if (TriggerHUDWipeSequence != null)
            {
                TriggerHUDWipeSequence();
            }

            // Wait for the pops, slide and HUD Wipe to be completed.
            yield return new WaitForSeconds(1.1f);
        }

        /// <summary>
        /// Won only when the current segment is clear and it is the last one. On a win it also
        /// removes the ghosts and hides the super HUD, which happens each time this returns true.
        /// </summary>
        public override bool IsGameWon()
        {
            bool winOne = this.IsSegmentClear() && this.currentSegmentIndex == this.segmentCount - 1;

            if (winOne)
            {
                DestroyGhost();
                HudInstance.SetSuperHUD(false);
            }

            return winOne;
        }

        /// <summary>
        /// Out of bubbles counts as a loss unless the last segment is clear at that moment, or a
        /// non-final segment is clear and the next segment will add bubbles. For example, with 0
        /// bubbles, a cleared middle segment and 3 additions, this returns false.
        /// </summary>
        public override bool IsGameLost()
        {
            bool loseOne = bubbleQueue.bubbleCount <= 0;

            if (loseOne)
            {
                if (this.currentSegmentIndex == this.segmentCount - 1)
                {
                    loseOne = !this.IsSegmentClear();
                }
                else
                {
                    if (this.IsSegmentClear() && m_bubbleAdditions > 0)
                    {
                        loseOne = false;
                    }
                }
            }

            return loseOne;
        }
        #endregion BubbleShooter Common Overrides

        /// <summary>
        /// Unsubscribes this shooter's handlers from each ghost, returns the ghosts to the pool and
        /// empties the dictionary, so a second call does nothing.
        /// </summary>
        void DestroyGhost()
        {
            // For Championship Mode, we also need to remove the Ghost.
            if (m_activeGhostDict.Count > 0)
            {
                foreach (var activeGhost in m_activeGhostDict.Keys)
                {
                    m_activeGhostDict[activeGhost].CalculateTakeAwayBubbles -= HandleCalculateTakeAwayBubbles;
                    m_activeGhostDict[activeGhost].TakeAwayBubblesEvent -= HandleTakeAwayBubblesEvent;
                    m_activeGhostDict[activeGhost].WarningLevel1Event -= SetStealLineToWarningLevel1;
                    m_activeGhostDict[activeGhost].WarningLevel2Event -= SetStealLineToWarningLevel2;
                    m_activeGhostDict[activeGhost].DisableStealLine -= TurnOffTheStealLine;
                    m_activeGhostDict[activeGhost].EnableStealLine -= ResetTheStealLine;
                    m_activeGhostDict[activeGhost].EnableStealLineGhostDeath -= ResetTheStealLineGhostDeath;
                    m_activeGhostDict[activeGhost].TakeBubbleEventForLauncher -= HandleBubbleTakeEvent;

                    PoolManager.PoolObject(m_activeGhostDict[activeGhost]);
                }
                m_activeGhostDict.Clear();
            }
        }

        /// <summary>
        /// Gathers each ghost type named in the release settings, in left, center, right order per
        /// entry; the side where a type first appears fixes its starting house order. A center
        /// ghost gets one of the two center orders at random.
        /// </summary>
        void CreateTheGhost()
        {
            
            if (IsChampionshipMode)
            {

                // First we need to get a list of ghosts for each side and instantiate them.
                List<ChampionshipGhostTypes> ghostTypesToInstantiate = new List<ChampionshipGhostTypes>();
                Dictionary<ChampionshipGhostTypes, List<GridPosition>> ghostGridPositions = new Dictionary<ChampionshipGhostTypes, List<GridPosition>>();

                foreach (PacPopLevelData.ChampGhostReleaseSettings settings in m_levelDataAsPacPop.GhostReleaseSettings)
                {
                    var thisGhostType = settings.leftReleaseGhost.ToEnum<ChampionshipGhostTypes>();
                    // The Contains check keeps each ghost type to one spawn, which SpawnGhost
                    // needs because it adds the type to a dictionary.
                    if (thisGhostType != ChampionshipGhostTypes.NONE && !ghostTypesToInstantiate.Contains(thisGhostType))
                    {
                        ghostTypesToInstantiate.Add(thisGhostType);
                        ghostGridPositions.Add(thisGhostType, new List<GridPosition>(PRIORITY_POINTS_LEFT));
                    }

                    thisGhostType = settings.centerReleaseGhost.ToEnum<ChampionshipGhostTypes>();
                    if (thisGhostType != ChampionshipGhostTypes.NONE && !ghostTypesToInstantiate.Contains(thisGhostType))
                    {
                        ghostTypesToInstantiate.Add(thisGhostType);
                        // Random.Range with integers excludes the upper bound, so values 0 to 49
                        // against 50 to 99 split the two orders evenly.
                        int priorityFlip = Random.Range(0, 100);
                        if (priorityFlip < 50)
                        {
                            ghostGridPositions.Add(thisGhostType, new List<GridPosition>(PRIORITY_POINTS_CENTER_1));
                        }
                        else
                        {
                            ghostGridPositions.Add(thisGhostType, new List<GridPosition>(PRIORITY_POINTS_CENTER_2));
                        }
                    }

                    thisGhostType = settings.rightReleaseGhost.ToEnum<ChampionshipGhostTypes>();
                    if (thisGhostType != ChampionshipGhostTypes.NONE && !ghostTypesToInstantiate.Contains(thisGhostType))
                    {
                        ghostTypesToInstantiate.Add(thisGhostType);
                        ghostGridPositions.Add(thisGhostType, new List<GridPosition>(PRIORITY_POINTS_RIGHT));
                    }
                }

                // Determine if we should use a random offset for use, it will produce the effect of two ghosts going into random spots in the center container location.
                bool randomOffsetEligible = (ghostTypesToInstantiate.Count % 2 == 0);

                for (int ghostIndexer = 0; ghostIndexer < ghostTypesToInstantiate.Count; ghostIndexer++)
                {
                    SpawnGhost(ghostTypesToInstantiate[ghostIndexer], ghostGridPositions[ghostTypesToInstantiate[ghostIndexer]], randomOffsetEligible);
                }
            }
        }

        /// <summary>
        /// Takes a ghost bubble from the pool, puts it in the first cell of its house order on the
        /// overlay layer, marks it as in the house, subscribes the shooter's handlers to its events
        /// and registers it by type.
        /// </summary>
        private void SpawnGhost(ChampionshipGhostTypes ghostType, List<GridPosition> houseLocation, bool useOffset)
        {
            GameObject bubbleObj = PoolManager.GetInstance(bubbleDatabase.GetBubblePrefab(ChampionshipGhostHelpers.GetGhostIDNum(ghostType)));
            IBubble bubbleBase = bubbleObj.GetComponent<IBubble>();
            bubbleBase.board = board;
            bubbleBase.bubbleType = ChampionshipGhostHelpers.GetGhostIDNum(ghostType);

            // Find our ghost house:
            board.SetCell(houseLocation[0], bubbleBase, (int)GridLayerType.OVERLAY);

            ChampionshipModeGhost championshipGhost = bubbleBase as ChampionshipModeGhost;
            // The ghost gets its own copy, so changes to its list do not alter the list it was
            // built from.
            championshipGhost.HousePositionPriorityList = new List<GridPosition>(houseLocation);

            championshipGhost.IsInHouse = true;

            championshipGhost.UseHouseOffset = useOffset;

            championshipGhost.CalculateTakeAwayBubbles += HandleCalculateTakeAwayBubbles;
            championshipGhost.TakeAwayBubblesEvent += HandleTakeAwayBubblesEvent;
            championshipGhost.WarningLevel1Event += SetStealLineToWarningLevel1;
            championshipGhost.WarningLevel2Event += SetStealLineToWarningLevel2;
            championshipGhost.DisableStealLine += TurnOffTheStealLine;
            championshipGhost.EnableStealLine += ResetTheStealLine;
            championshipGhost.EnableStealLineGhostDeath += ResetTheStealLineGhostDeath;
            championshipGhost.HitByBubble += HandleGhostHitByBubble;
            championshipGhost.TakeBubbleEventForLauncher += HandleBubbleTakeEvent;

            m_activeGhostDict.Add(ghostType, championshipGhost);
        }

        /// <summary>
        /// Updates the ghosts, probably called by BubbleShooterController's Afterwards() method.
        /// </summary>
        void UpdateGhosts()
        {
            bool exitEarly = false;

            foreach (var ghost in m_activeGhostDict.Values)
            {
                if (ghost && ghost.HasUpdatedValues == false)
                {
                    int releaseIndex = ghost.GhostReleaseIndex;

                    int spinCheck = 0;
                    exitEarly = false;

                    // A search that started at index 3 checks 4, 5 and so on up to 9, then 0, 1
                    // and 2, and stops at the first entry listing the ghost on any side. After 12
                    // failed tries it logs an error and stops.
                    while (!exitEarly)
                    {
                        releaseIndex += 1;
                        spinCheck++;
                        if (releaseIndex > 9)
                        {
                            releaseIndex = 0;
                        }

                        string[] comparisonSet = { m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].leftReleaseGhost, 
                                                     m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].centerReleaseGhost,
                                                     m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].rightReleaseGhost };

                        foreach (var side in comparisonSet)
                        {
                            // Matches the ghost's type name against the setting strings, so the
                            // names in the level data must match the enum names exactly.
                            if (side.Equals(ghost.MyGhostType.ToString()))
                            {
                                ghost.ThrowsBetween = m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].throwsInBetween;
                                ghost.GhostReleaseIndex = releaseIndex; // This is so we can always find ourselves when bubble counts reset.

                                exitEarly = true;
                                if (side == m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].leftReleaseGhost)
                                {
                                    ghost.SpawnPoint = RELEASE_POINTS_LEFT;
                                    ghost.HousePositionPriorityList = new List<GridPosition>(PRIORITY_POINTS_LEFT);
                                }

                                if (side == m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].centerReleaseGhost)
                                {
                                    if (ghost.MyGhostType == ChampionshipGhostTypes.blinky) // Only Blinky gets to use this spot
                                    {
                                        ghost.SpawnPoint = RELEASE_POINTS_CENTER_BLINKY;
                                    }
                                    else
                                    {
                                        ghost.SpawnPoint = RELEASE_POINTS_CENTER;
                                    }

                                    int priorityFlip = Random.Range(0, 100);
                                    if (priorityFlip < 50)
                                    {
                                        ghost.HousePositionPriorityList = new List<GridPosition>(PRIORITY_POINTS_CENTER_1);
                                    }
                                    else
                                    {
                                        ghost.HousePositionPriorityList = new List<GridPosition>(PRIORITY_POINTS_CENTER_2);
                                    }
                                }

                                if (side == m_levelDataAsPacPop.GhostReleaseSettings[releaseIndex].rightReleaseGhost)
                                {
                                    ghost.SpawnPoint = RELEASE_POINTS_RIGHT;
                                    ghost.HousePositionPriorityList = new List<GridPosition>(PRIORITY_POINTS_RIGHT);
                                }
                            }
                        }

                        if (spinCheck > 11) // This should never happen, but this is the only way to get out of it.
                        {
                            Debug.LogError("This should not happen. Ghost setting cannot be found for the ghost type:" + ghost.ToString());
                            break;
                        }
                    }
                }
                ghost.UpdateTurn();
            }
        }

        /// <summary>
        /// A positive change removes bubbles from the count and trims queued bubbles from the end
        /// until the queue is no longer longer than the count. A zero or negative change instead
        /// raises the count and, if the new count is at most 4, generates one more queued bubble.
        /// </summary>
        private void HandleTakeAwayBubblesEvent(int bubbleChange, Vector3 ghostLocation)
        {
            // Subtracting a negative change adds bubbles: a change of -2 with 3 left gives 5.
            bubbleQueue.bubbleCount -= bubbleChange;

            if (bubbleChange > 0) // We are taking, so play the animation
            {
                m_pacAnimBubbleShooterExtension.PlayPacManAnimation(PacManAnimStates.Duck_And_Cover);

                while (bubbleQueue.bubbles.Length > bubbleQueue.bubbleCount)
                {
                    if (bubbleQueue.bubbles.Length > 0)
                    {
                        bubbleQueue.RemoveBubble(bubbleQueue.bubbles[bubbleQueue.bubbles.Length - 1]);
                    }
                    else
                    {
                        Debug.LogWarning("[ChampionshipBubbleShooter] Attempting to remove bubbles no longer in queue (Causes an Array Index out of Bounds Exception).");
                        break;
                    }
                }
                bubbleQueue.Reposition();
            }
            else if (bubbleQueue.bubbleCount <= 4)
            {
                bubbleQueue.GenerateNextBubble(false);
                bubbleQueue.Reposition();
            }
        }
        
        private IEnumerator SpawnFlyToBubble(Vector3 startPos, Vector3 endPos, bool scaleBubbleAfterMove, bool playFlyToLauncherEffects)
        {
            GameObject bubbleObject = PoolManager.GetInstance(bubbleDatabase.GetBubblePrefab(1));
            IBubble bubble = bubbleObject.GetComponent<IBubble>();
            bubble.board = board;
            bubble.bubbleType = 1;
            PacColoredBubble bubbleAsBubble = bubble as PacColoredBubble;

            bubbleAsBubble.transform.position = startPos;
            BubbleColorMask[] colorsToUse = new BubbleColorMask[6] { BubbleColorMask.red, BubbleColorMask.blue, BubbleColorMask.green, BubbleColorMask.pink, BubbleColorMask.purple, BubbleColorMask.yellow };
            bubbleAsBubble.bubbleColorMask = colorsToUse[Random.Range(0, colorsToUse.Length)];

            GameObject trailEffect = null;
            GameObject landEffect = null;

            if (playFlyToLauncherEffects)
            {
                trailEffect = Instantiate(m_bubbleTrailEffect);
                trailEffect.transform.ParentToAndReset(bubbleObject.transform);
            }

            yield return new WaitForSeconds(0.3f);

            float timer = 0;
            float duration = 0.4f;

            do
            {
                yield return new WaitForEndOfFrame();

                timer += Time.deltaTime;

                bubbleAsBubble.transform.position = Vector3.Lerp(startPos, endPos, Mathf.Clamp01(timer / duration));
            }
            while (timer < duration);

            bubbleAsBubble.transform.position = endPos;

            if (scaleBubbleAfterMove)
            {
                timer = 0;
                duration = 0.3f;
                do
                {
                    yield return new WaitForEndOfFrame();

                    timer += Time.deltaTime;

                    bubbleAsBubble.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.7f, 0.7f, 0.7f), Mathf.Clamp01(timer / duration));
                }
                while (timer < duration);
            }
            else
            {
                if (playFlyToLauncherEffects)
                {
                    yield return new WaitForEndOfFrame();
                    landEffect = Instantiate(m_bubbleLandInShooterEffect);
                    landEffect.transform.ParentToAndReset(bubbleObject.transform);
                }

                yield return new WaitForSeconds(0.3f);
            }

            if (trailEffect != null)
            {
                Destroy(trailEffect);
            }

            if (landEffect != null)
            {
                Destroy(landEffect);
            }

            bubbleAsBubble.transform.localScale = Vector3.one;
            PoolManager.PoolObject(bubbleObject);
        }

        /// <summary>
        /// The warning state only rises: level 1 is set only from state 0, and level 2 from any
        /// lower state.
        /// </summary>
        private void SetStealLineToWarningLevel1()
        {
            if (IsChampionshipMode && m_boardAsPac.GhostKillLineAnimator.GetInteger("State") < 1)
            {
                m_boardAsPac.GhostKillLineAnimator.SetInteger("State", 1);
            }
        }

        private void SetStealLineToWarningLevel2()
        {
            if (IsChampionshipMode && m_boardAsPac.GhostKillLineAnimator.GetInteger("State") < 2)
            {
                m_boardAsPac.GhostKillLineAnimator.SetInteger("State", 2);
            }
        }

        private void TurnOffTheStealLine()
        {
            if (IsChampionshipMode && m_boardAsPac.GhostKillLineAnimator.GetBool("Active") == true)
            {
                m_boardAsPac.GhostKillLineAnimator.SetBool("Active", false);
            }
        }

        /// <summary>
        /// Resets to active with state 0 only if the line is off; the ghost-death variant below
        /// resets it in every case.
        /// </summary>
        private void ResetTheStealLine()
        {
            if (IsChampionshipMode && m_boardAsPac.GhostKillLineAnimator.GetBool("Active") == false)
            {
                m_boardAsPac.GhostKillLineAnimator.SetBool("Active", true);
                m_boardAsPac.GhostKillLineAnimator.SetInteger("State", 0);
            }
        }

        private void ResetTheStealLineGhostDeath()
        {
            if (IsChampionshipMode)
            {
                m_boardAsPac.GhostKillLineAnimator.SetBool("Active", true);
                m_boardAsPac.GhostKillLineAnimator.SetInteger("State", 0);
            }
        }

        /// <summary>
        /// A hit on a ghost that is not vulnerable resets the combo; a hit on a vulnerable ghost
        /// marks that a ghost popped this turn, raises the combo and awards and shows the ghost's
        /// pop score.
        /// </summary>
        private void HandleGhostHitByBubble(ChampionshipModeGhost ghost)
        {
            if (!ghost.IsVulnerable)
            {
                this.combo = 0;
            }
            else
            {
                m_haveGhostsPoppedThisTurn = true;
                this.combo++;
                this.score += ghost.popScore;
                this.SpawnScoreAtPos(ghost.popScore, ghost.transform.position, 0);
            }
        }

        /// <summary>
        /// Only main-layer cells are checked, so ghosts on the overlay layer are never anchored.
        /// </summary>
        private void AnchorBubblesBelowGhostHouse()
        {
            if (IsChampionshipMode)
            {
                foreach (var forcedAnchor in FORCED_ANCHOR_POSITIONS)
                {
                    IBubble anchorBubbleTarget = board.GetCell(forcedAnchor, (int)GridLayerType.MAIN);
                    if(anchorBubbleTarget != null)
                    {
                        anchorBubbleTarget.isAnchor = true;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the level's mode string with the enum name; it needs Load to have set
        /// m_levelDataAsPacPop.
        /// </summary>
        private bool IsChampionshipMode
        {
            get { return m_levelDataAsPacPop.GameMode.Equals(GameType.Championship.ToString());}
        }

        /// <summary>
        /// Caps a ghost's requested steal so at least one bubble is left, and takes the approved
        /// amount from the budget shared by all ghosts this turn. For example, with a budget of 5,
        /// a request for 7 approves 4 and leaves 1, so the next request is approved as 0.
        /// </summary>
        private void HandleCalculateTakeAwayBubbles(int bubbleChange, ChampionshipModeGhost requestingObject)
        {
            if (m_bubbleChangeAfterGhostSteals <= bubbleChange)
            {
                bubbleChange = m_bubbleChangeAfterGhostSteals - 1; // We have to keep at least 1.
            }

            // Keeps the result from going negative when the budget is already 0 or below.
            if (bubbleChange < 0)
            {
                bubbleChange = 0;
            }

            m_bubbleChangeAfterGhostSteals -= bubbleChange;

            // The approved amount is passed back through the ghost's callback property.
            requestingObject.BubblesTakenCallback = bubbleChange;
        }

        private void CreatePlaceholderGhostBubble()
        {
            if (IsChampionshipMode)
            {
                DestroyPlaceholderGhostBubble();
            }
        }

        private void DestroyPlaceholderGhostBubble()
        {
        }

        /// <summary>
        /// Works out for each ghost whether the loaded bubble could hit it. Under an active super,
        /// nothing can; a rainbow or super blast bubble can hit any ghost; otherwise only the
        /// ghost's own color can: red for blinky, yellow for clyde, blue for inky and purple for
        /// pinky.
        /// </summary>
        private void UpdateGhostVulnerableState(IBubble activeBubble)
        {
            bool scareGhost = false;

            if (m_activeGhostDict.Count > 0)
            {
                foreach (var ghostType in m_activeGhostDict.Keys)
                {
                    bool wouldBeVulnerable = false;

                    if (IsSuperActive)
                    {
                        wouldBeVulnerable = false;
                    }
                    else if (activeBubble as RainbowBubble || activeBubble as SuperBlastBubble)
                    {
                        wouldBeVulnerable = true;
                    }
                    else
                    {
                        if (activeBubble != null)
                        {
                            switch (ghostType)
                            {
                                case ChampionshipGhostTypes.blinky:
                                    if (activeBubble.bubbleColorMask == BubbleColorMask.red)
                                    {
                                        wouldBeVulnerable = true;
                                    }
                                    break;

                                case ChampionshipGhostTypes.clyde:
                                    if (activeBubble.bubbleColorMask == BubbleColorMask.yellow)
                                    {
                                        wouldBeVulnerable = true;
                                    }
                                    break;

                                case ChampionshipGhostTypes.inky:
                                    if (activeBubble.bubbleColorMask == BubbleColorMask.blue)
                                    {
                                        wouldBeVulnerable = true;
                                    }
                                    break;

                                case ChampionshipGhostTypes.pinky:
                                    if (activeBubble.bubbleColorMask == BubbleColorMask.purple)
                                    {
                                        wouldBeVulnerable = true;
                                    }
                                    break;
                            }
                        }
                    }

                    // Only changes of state are applied, and the scared sound plays once in all if
                    // any ghost outside the house has just become vulnerable.
                    if (!m_activeGhostDict[ghostType].IsVulnerable && wouldBeVulnerable == true)
                    {
                        m_activeGhostDict[ghostType].IsVulnerable = true;
                        
                        if (!m_activeGhostDict[ghostType].IsInHouse)
                        {
                            scareGhost = true;
                        }
                    }

                    if (m_activeGhostDict[ghostType].IsVulnerable && wouldBeVulnerable == false)
                    {
                        m_activeGhostDict[ghostType].IsVulnerable = false;
                    }
                }
            }

            if (scareGhost)
            {
                AudioManager.instance.PlaySoundEffect(m_audioDB.GetAudioClip("ScaredGhostSFX"));
            }
        }

        protected override void ForceHandleSwapEvent()
        {
            HandleSwapEvent();
        }

        private void HandleSwapEvent()
        {
            if(bubbleQueue.activeBubble != null)
            {
                UpdateGhostVulnerableState(this.bubbleQueue.activeBubble);
            }
        }

        /// <summary>
        /// Passing null leaves no ghost vulnerable whatever the super state; this runs before the
        /// base update of the super state.
        /// </summary>
        protected override void SuperActiveStateUpdated(bool newState)
        {
            UpdateGhostVulnerableState(null);
            base.SuperActiveStateUpdated(newState);
        }

        private void HandleReplaceEvent(IBubble bubble)
        {
            UpdateGhostVulnerableState(bubble);
        }

        /// <summary>
        /// Passes the ghost's value on to the launcher for its gained-bubble count.
        /// </summary>
        private void HandleBubbleTakeEvent(int value)
        {
            pacBubbleLauncher.SetGainBubbleCount(value);
        }
    }
}
