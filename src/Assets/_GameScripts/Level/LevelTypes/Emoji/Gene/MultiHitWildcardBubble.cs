/*
 * Models a board bubble that takes several hits before it is removed. Each pop lowers LivesLeft
 * and swaps between three artworks. At zero lives it pops for real and schedules pops on poppable
 * bubbles in hexagonal rings around it, later for farther rings. When the bubble is scheduled to
 * pop, InstantlyPopScheduledPop cancels the schedule, sets m_scheduleOverriden (which makes
 * isPoppable false until OnTurnStart) and pops it one frame later. A scored ColoredBubble popping
 * in a neighbouring cell schedules a pop of this bubble four frames later. Super pops go through
 * ForcePop, which skips the ring blast.
 */
namespace QuameVio.Emoji
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    using Utils;

    using QuameVio.BubbleShooter;

    public class MultiHitWildcardBubble : WildcardBubble, IHandleBubblePop, IHandleTurnStart
    {
        #region Editor Variables
        /// <summary>
        /// Number of rings the final blast reaches; 2 gathers the 6 cells at distance 1 and the 12
        /// at distance 2.
        /// </summary>
        [SerializeField]
        private int m_radius = 2;
        [SerializeField]
        private GameObject m_oneLifeArtwork;
        /// <summary>
        /// The three artworks are chosen only by the LivesLeft setter for 3, 2 and 1 lives; any
        /// other count keeps whatever art is showing.
        /// </summary>
        [SerializeField]
        private GameObject m_twoLifeArtwork;
        [SerializeField]
        private GameObject m_threeLifeArtwork;

        /// <summary>
        /// Serialized colour-to-effect pairs, read once into ColorEffectPrefabPairsPrefabs; each
        /// colour may appear only once, because Dictionary.Add throws on a repeated key.
        /// </summary>
        [SerializeField]
        private ColorGameObjectPair[] m_colorEffectPrefabPairs;
        /// <summary>
        /// Pooled effect currently parented under this bubble; CleanUpColorEffect returns it to the
        /// pool.
        /// </summary>
        private GameObject m_colorEffectInstance;
        #endregion

        #region Private Variables
        /// <summary>
        /// Set when a scheduled pop is intercepted; while set, isPoppable is false. OnTurnStart
        /// clears it, and DoPop clears it only for the duration of base.Pop.
        /// </summary>
        private bool m_scheduleOverriden = false;
        /// <summary>
        /// Until OnSpawn sets this, assigning LivesLeft only stores the number; OnSpawn then shows
        /// the three-life art whatever the count is.
        /// </summary>
        private bool m_bubbleHasBeenSpawned = false;
        /// <summary>
        /// False from the moment DoPop runs until the next turn or intercepted schedule; Drop reads
        /// it to ignore a drop while a last-life pop is still pending.
        /// </summary>
        private bool m_bubbleHasNotPopped = true;
        /// <summary>
        /// Set by ForcePop so the final pop skips the ring blast in Activate.
        /// </summary>
        private bool m_poppedBySuper = false;
        private Dictionary<BubbleColorMask, GameObject> m_colorEffectPrefabPairsDict;
        private int m_livesLeft;

        /// <summary>
        /// Six-slot buffer that OnBubblePopped refills on every call instead of allocating a new
        /// array.
        /// </summary>
        private GridPosition[] neighborIndices = new[]
            {
                new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()
            };
        #endregion

        #region Properties
        private Dictionary<BubbleColorMask, GameObject> ColorEffectPrefabPairsPrefabs 
        {
            get 
            {
                // Built on first access, so later edits to m_colorEffectPrefabPairs are not seen.
                if (m_colorEffectPrefabPairsDict == null)
                {
                    m_colorEffectPrefabPairsDict = new Dictionary<BubbleColorMask, GameObject> ();
                    foreach (ColorGameObjectPair pair in m_colorEffectPrefabPairs)
                    {
                        m_colorEffectPrefabPairsDict.Add (pair.color, pair.gameObject);
                    }
                }
                return m_colorEffectPrefabPairsDict;
            }
        }

        public int LivesLeft
        {
            get
            {
                return this.m_livesLeft;
            }
            set
            {
                // Stores any value, including zero or negatives. The art swap below happens only
                // after spawn.
                this.m_livesLeft = value;
                if (m_bubbleHasBeenSpawned)
                {
                    switch (m_livesLeft)
                    {
                        case 3:
                            SetArt (m_threeLifeArtwork, this.artPlacement);
                            break;
                        case 2:
                            SetArt(m_twoLifeArtwork, this.artPlacement);
                            break;
                        case 1:
                            SetArt(m_oneLifeArtwork, this.artPlacement);
                            break;
                    }
                }
            }
        }

        public override QuameVio.BubbleShooter.BubbleColorMask bubbleColorMask 
        {
            get 
            {
                return m_bubbleColorMask;
            }
            set 
            {
                BubbleColorMask previousBubbleColorMask = m_bubbleColorMask;
                m_bubbleColorMask = value;

                // Only a real change rebuilds the effect, so assigning the same mask twice keeps
                // the current instance.
                if (previousBubbleColorMask != m_bubbleColorMask)
                {
                    CleanUpColorEffect ();
                    // Masks without a pair, such as the 0 that OnTurnStart assigns when no pair
                    // uses it, end up with no effect.
                    if (ColorEffectPrefabPairsPrefabs.ContainsKey (m_bubbleColorMask))
                    {
                        m_colorEffectInstance = PoolManager.GetInstance (ColorEffectPrefabPairsPrefabs [m_bubbleColorMask]);
                        m_colorEffectInstance.transform.parent = gameObject.transform;
                        m_colorEffectInstance.transform.localPosition = Vector3.zero;
                        m_colorEffectInstance.transform.localScale = Vector3.one;
                        m_colorEffectInstance.transform.localRotation = Quaternion.identity;

                        SortingOrder sortingOrder = m_colorEffectInstance.GetComponentInChildren<QuameVio.BubbleShooter.SortingOrder> ();
                        if (!sortingOrder)
                        {
                            sortingOrder = m_colorEffectInstance.AddComponent<QuameVio.BubbleShooter.SortingOrder> ();
                        }
                        // Draws the effect one step above its row-major cell index: col 3, row 2,
                        // colCount 8 gives 3 + 16 + 1 = 20.
                        sortingOrder.sortingOrder = col + (row * board.colCount) + 1;
                        SetSortingLayer sortingLayer = m_colorEffectInstance.GetComponentInChildren<SetSortingLayer> ();
                        if (!sortingLayer)
                        {
                            sortingLayer = m_colorEffectInstance.AddComponent<SetSortingLayer> ();
                        }
                        sortingLayer.sortingLayer = "Board";
                    }
                }
            }
        }

        private void CleanUpColorEffect()
        {
            if (m_colorEffectInstance != null)
            {
                // The reference is cleared after pooling so a later call cannot pool the same
                // instance again.
                PoolManager.PoolObject (m_colorEffectInstance);
                m_colorEffectInstance = null;
            }
        }

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            Dictionary<string, string> dictionary = base.KeyAndPropertyNameMapping ();
            // Maps the "LivesLeft" key to the property name taken from a lambda rather than from a
            // literal string.
            dictionary.Add ("LivesLeft", PropertyHelper<MultiHitWildcardBubble>.GetProperty (x => x.LivesLeft).Name);
            return dictionary;
        }

        public int radius 
        {
            get 
            {
                return this.m_radius;
            }
            set 
            {
                this.m_radius = value;
            }
        }
        #endregion

        public override void OnSpawn()
        {
            base.OnSpawn ();
            
            // Always starts on the three-life art, independent of the LivesLeft value set so far.
            SetArt(m_threeLifeArtwork, artPlacement);
            PopScheduledEvent += InstantlyPopScheduledPop;
            AboutToPopBySuperEvent += HandleAboutToPopBySuperEvent;
            m_bubbleHasBeenSpawned = true;
        }

        /// <summary>
        /// Handles PopScheduledEvent. When this bubble is the one scheduled, the handler cancels
        /// the schedule and pops it one frame later, so a hit costs a life at once. The override
        /// flag stops a second interception in the same turn.
        /// </summary>
        private void InstantlyPopScheduledPop (IBubble bubble)
        {
            if (BlockAnchorHack)
            {
                // we needed this because this event happen before AboutToPopBySuperEvent happens
                return;
            }
            if (this.Equals (bubble) && bubble.isScheduledToPop && !m_scheduleOverriden)
            {
                // Marks the delayed pop as pending so Drop ignores a drop in the meantime.
                m_bubbleHasNotPopped = true;
                isScheduledToPop = false;
                m_scheduleOverriden = true;
                StartCoroutine (DelayOneFramePop ());
            }
        }

        private bool m_blockAnchorHack = false;
        public bool BlockAnchorHack
        {
            get { return m_blockAnchorHack; }
            set { m_blockAnchorHack = value; }
        }

        /// <summary>
        /// Reacts only to pops in one of the six cells around this bubble, and not at all once
        /// isPoppable is false. The break starts at most one delayed check per event.
        /// </summary>
        public virtual void OnBubblePopped (IBubble bubble)
        {
            if (this.Equals (bubble))
            {
                return;
            }
            if (!isPoppable)
            {
                return;
            }
            board.GetNeighborIndices (col, row, neighborIndices);
            foreach (GridPosition gridPosition in neighborIndices)
            {
                if (bubble.col == gridPosition.col && bubble.row == gridPosition.row)
                {
                    StartCoroutine(WaitThenAdjacentPop (bubble));
                    break;
                }
            }
        }

        public virtual void OnBubblePopEnded (IBubble bubble)
        {
            
        }
        
        /// <summary>
        /// Folds the per-turn override into poppability. After one interception, matches, adjacent
        /// pops and the ring blast all pass this bubble over until the next turn.
        /// </summary>
        public override bool isPoppable 
        {
            get 
            {
                return base.isPoppable && !m_scheduleOverriden;
            }
        }

        public virtual void OnTurnStart ()
        {
            // Per-turn reset. Lives are not restored. Setting the mask to 0 goes through the
            // setter, which pools the colour effect whenever the previous mask was non-zero.
            m_bubbleHasNotPopped = true;
            m_scheduleOverriden = false;
            bubbleColorMask = 0;
        }

        private void OnAdjacentBubblePopped (IBubble bubble)
        {
            // A bubble already on its way out ignores further adjacent pops.
            if(isPopped || isDropped || isScheduledToPop)
            {
                return;
            }
            // Only a ColoredBubble with a non-zero popScore counts, so a PacColoredBubble whose
            // Launch zeroed its score does not trigger this bubble.
            if (!(bubble is ColoredBubble))
            {
                return;
            }
            if(bubble.popScore == 0)
            {
                return;
            }
            if(isPoppable)
            {
                SchedulePop(0.1f, false);
            }
        }

        public override void Pop () 
        {
            if (isPopped || isDropped || isScheduledToPop)
            {
                return;
            }
            DoPop ();
        }

        /// <summary>
        /// Lowers the life count. For example, 3 lives become 2 and the two-life art appears; the
        /// bubble then stays on the board.
        /// </summary>
        private void DoPop () 
        {
            m_bubbleHasNotPopped = false;
            LivesLeft--;
            if (LivesLeft > 0)
            {
                isScheduledToPop = false;
                // With lives left, the bubble still raises its pop event and sound, so listeners
                // react as if it popped, and then it re-registers itself in its own cell.
                DispatchPopEvent ();
                if (popSfx)
                {
                    AudioManager.instance.PlaySoundEffect (popSfx);
                }
                board.SetCell (col, row, this, layer);
            } 
            else
            {
                // The override flag is cleared around base.Pop so that isPoppable, which reads it,
                // reports the base value during the real pop. Afterwards the flag is restored so
                // the bubble stays out of play for the rest of the turn.
                bool tempScheduleOverriden = m_scheduleOverriden;
                m_scheduleOverriden = false;
                base.Pop ();
                m_scheduleOverriden = tempScheduleOverriden;
                if (!m_poppedBySuper)
                {
                    Activate ();
                }
            }
        }

        /// <summary>
        /// After an interception, a drop is ignored while the bubble is on its last life and the
        /// delayed pop has not run yet. Otherwise the pop event is raised before dropping.
        /// </summary>
        public override void Drop()
        {
            if(m_scheduleOverriden)
            {
                if(m_livesLeft <= 1 && m_bubbleHasNotPopped)
                {
                    return;
                }
                DispatchPopEvent();
            }
            base.Drop();
        }

        /// <summary>
        /// Writes the field directly, so no art swap happens. DoPop then lowers lives from 0 to -1
        /// and takes the final branch, and m_poppedBySuper keeps Activate from running.
        /// </summary>
        public void ForcePop () 
        {
            BlockAnchorHack = true;
            m_scheduleOverriden = false;
            m_poppedBySuper = true;
            m_livesLeft = 0;
            DoPop();
        }

        /// <summary>
        /// Both arguments are ignored; any super pop empties all lives at once.
        /// </summary>
        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
        {
            ForcePop ();
        }

        /// <summary>
        /// Sets BlockAnchorHack so InstantlyPopScheduledPop no longer intercepts scheduled pops.
        /// </summary>
        private void HandleAboutToPopBySuperEvent (IBubble bubble)
        {
            BlockAnchorHack = true;
        }

        public override void Activate () 
        {
            // The ring blast runs only once lives are used up; base.Activate runs in every case.
            if (LivesLeft <= 0)
            {
                Dictionary<int, HashSet<IBubble>> distanceToCandidatesMapping = new Dictionary<int, HashSet<IBubble>>();
                for (int i = 1; i <= radius; i++)
                {
                    distanceToCandidatesMapping.Add (i, new HashSet<IBubble> ());
                }
                HexDirection[] d = { HexDirection.topLeft, HexDirection.left, HexDirection.bottomLeft, HexDirection.bottomRight, HexDirection.right, HexDirection.topRight };
                for (int i = 1; i <= radius; i++)
                {
                    // Starts at the cell i steps to the right, then walks i steps along each of
                    // the six directions, tracing the whole ring at distance i. That is 6 cells
                    // for i = 1 and 12 for i = 2.
                    GridPosition gridPosition = Board.GetNeighborIndex (col, row, HexDirection.right, i);
                    GridPosition neighborPosition = gridPosition;
                    foreach (HexDirection direction in d)
                    {
                        for (int radiusIncrement = 0; radiusIncrement < i; radiusIncrement++)
                        {
                            neighborPosition = Board.GetNeighborIndex (neighborPosition, direction, 1);
                            // Both board layers of each ring cell are checked; the HashSet keeps a
                            // bubble found twice from being scheduled twice.
                            IBubble bubble = board.GetCell (neighborPosition.col, neighborPosition.row, 1);
                            if (bubble != null && !bubble.isScheduledToPop && !bubble.isPopped && !bubble.isDropped && bubble.isPoppable)
                            {
                                distanceToCandidatesMapping [i].Add (bubble);
                            }
                            bubble = board.GetCell (neighborPosition.col, neighborPosition.row, 0);
                            if (bubble != null && !bubble.isScheduledToPop && !bubble.isPopped && !bubble.isDropped && bubble.isPoppable)
                            {
                                distanceToCandidatesMapping [i].Add (bubble);
                            }
                        }
                    }
                }
                // Delay is 0.25 s plus 0.1 s per ring: ring 1 pops at 0.35 s, ring 2 at 0.45 s.
                float startTime = 0.25f;
                foreach (KeyValuePair<int, HashSet<IBubble>> pair in distanceToCandidatesMapping)
                {
                    int distance = pair.Key;
                    HashSet<IBubble> bubbles = pair.Value;
                    foreach (IBubble bubble in bubbles)
                    {
                        if (bubble.isPoppable && !bubble.isPopped && !bubble.isDropped && !bubble.isScheduledToPop)
                        {
                            bubble.SchedulePop (startTime + (distance * (0.1f)), false);
                        }
                    }
                }
            }

            base.Activate ();
        }

        /// <summary>
        /// Gives other pop handling one frame to finish. If the bubble was popped elsewhere in that
        /// frame, only the pop event is raised and the pending flag is restored; otherwise Pop runs
        /// DoPop.
        /// </summary>
        private IEnumerator DelayOneFramePop ()
        {
            yield return null;
            if (isPopped)
            {
                DispatchPopEvent ();
                if (!m_bubbleHasNotPopped)
                {
                    Debug.LogWarning ("Does not think it has popped.");
                    m_bubbleHasNotPopped = true;
                }
            }
            else
            {
                Pop ();
            }
        }
        
        /// <summary>
        /// Four end-of-frame waits pass before the guards in OnAdjacentBubblePopped check this
        /// bubble's state.
        /// </summary>
        private IEnumerator WaitThenAdjacentPop (IBubble bubble)
        {
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            this.OnAdjacentBubblePopped (bubble);
        }

        private bool m_pachinkoBubble = true;
        public override bool PopAfterDropConditionOverride
        {
            get { return m_pachinkoBubble; }
            set { m_pachinkoBubble = value; }
        }
    }
}
