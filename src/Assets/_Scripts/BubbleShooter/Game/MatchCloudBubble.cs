/*
 * A cloud bubble that clears itself once no live neighbor of another bubble type remains, and that
 * can also set off a chain of same-colored bubbles. After any scoring pop, OnBubblePopped inspects
 * the six neighbor cells. With no unpopped neighbor of a different type, the cloud schedules its
 * own pop after 0.7 seconds. If instead the popped bubble was a neighbor, ColorSet is true and the
 * colors match, a breadth-first search collects connected bubbles of that color, and when there
 * are at least three it schedules them with delays growing by hop distance. Turn start and the end
 * of a super schedule the same 0.7 second pop when all neighbor cells are empty, and Drop
 * schedules it unconditionally.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class MatchCloudBubble : BaseBubble,
                                    IHandleBubblePop,
                                    IHandleTurnStart,
                                    IHandleBubbleTouchBeforeActivation,
                                    IHandlePacSuperSpecialCase
    {
        [SerializeField]
        private GameObject artPrefab;

        /// <summary>
        /// Color shown by the cloud, starting as red; only the MyColor setter also copies it into
        /// bubbleColorMask and swaps the art.
        /// </summary>
        private BubbleColorMask m_myColor = BubbleColorMask.red;

        /// <summary>
        /// Six-slot buffer shared by OnBubblePopped and PopIfNoNeighbours; each call to
        /// board.GetNeighborIndices overwrites it.
        /// </summary>
        private GridPosition[] neighborIndices = new GridPosition[]
        {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
        };
        [SerializeField]
        private GameObject m_bluePrefab;
        [SerializeField]
        private GameObject m_greenPrefab;
        [SerializeField]
        private GameObject m_purplePrefab;
        [SerializeField]
        private GameObject m_redPrefab;
        [SerializeField]
        private GameObject m_tealPrefab;
        [SerializeField]
        private GameObject m_yellowPrefab;

        /// <summary>
        /// Starts false; the chain branch in OnBubblePopped runs only once this is true.
        /// </summary>
        private bool m_colorSet = false;

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (!this.isPoppable)
            {
                return;
            }
        }

        public virtual void OnBubblePopped(IBubble bubble)
        {
            if (this.isPopped ||
                this.isDropped ||
                this.isScheduledToPop)
            {
                return;
            }

            // Pops that score nothing leave the cloud alone.
            if (bubble.popScore == 0)
            {
                return;
            }

            bool someNeighborsAreColored = false;
            bool someNeighborsAreMatchCloud = false;

            board.GetNeighborIndices(this.col,
                                     this.row,
                                     neighborIndices);

            // A neighbor counts as colored when it is unpopped and of a different bubbleType. The
            // else branch runs only for a neighbor that failed that test, and marks whether it
            // sits where the popped bubble was.
            foreach (var index in neighborIndices)
            {
                var bubbles = board.GetCells(index);
                if (bubbles != null)
                {
                    foreach (var bub in bubbles)
                    {
                        if (bub != null &&
                            !bub.isPopped &&
                            bub.bubbleType != this.bubbleType)
                        {
                            someNeighborsAreColored = true;
                        }
                        else if (bub != null &&
                                 bubble.col == bub.col &&
                                 bubble.row == bub.row)
                        {
                            someNeighborsAreMatchCloud = true;
                        }
                    }
                }
            }

            if (this.isPoppable &&
                neighborIndices.Length == 0)
            {
                SchedulePop(0.7f,
                     false);
            }

            // No unpopped neighbor of another type means the cloud touches only empty cells,
            // popped bubbles or bubbles of its own type, so it removes itself after 0.7 seconds.
            if (!someNeighborsAreColored &&
                this.isPoppable)
            {
                SchedulePop(0.7f,
                     false);
            }
            else if (someNeighborsAreMatchCloud &&
                     this.ColorSet &&
                     this.MyColor == bubble.bubbleColorMask)
            {
                // The search starts from the cloud itself, so the count of three includes it. Each
                // found cell gets 0.1 seconds per hop: a bubble two hops away pops at 0.2 seconds,
                // and every bubble in that cell gets the same delay.
                List<BubbleDistance> clouds = GetConnectedBubblesWithSameColor(this);

                if (clouds.Count >= 3)
                {
                    float delay = 0.0f;
                    float stepDelay = 0.1f;

                    foreach (var cloud in clouds)
                    {
                        List<IBubble> cloudBubbles = board.GetCells(cloud.bubble.col,
                                                                    cloud.bubble.row);
                        foreach (var cloudBubble in cloudBubbles)
                        {
                            cloudBubble.SchedulePop(delay + stepDelay * cloud.distance,
                                                    false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first search from firstBubble over poppable, not yet scheduled neighbors whose
        /// color matches the bubble being expanded. It returns each found bubble with its hop
        /// count: the start has 0, its neighbors 1, and so on. It returns an empty list when the
        /// start has no color or is not poppable.
        /// </summary>
        private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
        {
            var retval = new List<BubbleDistance>();
            // checked_ holds bubbles already expanded; candidates2 mirrors the queue so that a
            // bubble already waiting is not queued twice.
            var checked_ = new HashSet<IBubble>();
            var candidates = new List<BubbleDistance>();
            var candidates2 = new List<IBubble>();

            if (firstBubble.bubbleColorMask.HasColor() == false)
            {
                return retval;
            }

            if(firstBubble.isPoppable == false)
            {
                return retval;
            }

            candidates.Add(new BubbleDistance(firstBubble, 0));
            candidates2.Add(firstBubble);

            // Buffer local to the search, refilled for each bubble taken off the queue.
            var t_neighborIndices = new GridPosition[]
            {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
            };


            while (candidates.Count > 0)
            {
                var bubble = candidates[0];
                retval.Add(bubble);
                checked_.Add(bubble.bubble);
                candidates.RemoveAt(0);
                candidates2.RemoveAt(0);

                board.GetNeighborIndices(bubble.bubble.col, 
                                         bubble.bubble.row,
                                         t_neighborIndices);
                foreach (var index in t_neighborIndices)
                {
                    if (!board.IsValidGridPosition(index))
                    {
                        continue;
                    }
                    List<IBubble> cells = board.GetCells(index.col, 
                                                         index.row);
                    if (cells.Count > 0)
                    {
                        // Only the first bubble in the cell's list is examined; any others in the
                        // same cell are not.
                        IBubble bub = cells[0];
                        if (bub == null)
                        {
                            continue;
                        }

                        if (!bub.isPoppable)
                        {
                            continue;
                        }

                        if (checked_.Contains(bub) ||
                            candidates2.Contains(bub))
                        {
                            continue;
                        }

                        if (bub.isScheduledToPop)
                        {
                            continue;
                        }

                        // The color test is against the bubble being expanded, so the chain is
                        // followed step by step from neighbor to neighbor.
                        if (!BubbleColorMaskExtensions.IsColor(bub.bubbleColorMask,
                                                               bubble.bubble.bubbleColorMask))
                        {
                            continue;
                        }
                        candidates.Add(new BubbleDistance(bub, bubble.distance + 1));
                        candidates2.Add(bub);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// The flag starts true and turns false as soon as any neighbor cell returns a non-empty
        /// list, so the cloud schedules its 0.7 second pop only when every neighbor cell is null or
        /// empty.
        /// </summary>
        private void PopIfNoNeighbours()
        {
            board.GetNeighborIndices(this.col,
                                     this.row,
                                     neighborIndices);
            bool foundNeightbours = true;
            foreach (var index in neighborIndices)
            {
                List<IBubble> bubbles = board.GetCells(index);
                if (bubbles != null &&
                    bubbles.Count > 0)
                {
                    foundNeightbours = false;
                }
            }

            if (foundNeightbours == true)
            {
                SchedulePop(0.7f,
                     false);
            }
        }

        public virtual void OnBubblePopEnded(IBubble bubble)
        {
        }

        public override void OnSpawn()
        {
            SetArt(artPrefab, this.artPlacement);
            base.OnSpawn();
        }

        /// <summary>
        /// A dropped cloud is also scheduled to pop 0.7 seconds after the base drop logic has run.
        /// </summary>
        public override void Drop()
        {
            base.Drop();
            SchedulePop(0.7f,
                 false);
        }

        /// <summary>
        /// Checks at each turn start whether the cells around the cloud have emptied.
        /// </summary>
        public virtual void OnTurnStart()
        {
            PopIfNoNeighbours();
        }

        private BubbleColorMask MyColor
        {
            get
            {
                return m_myColor;
            }
            set
            {
                m_myColor = value;
                bubbleColorMask = value;
                // Setting the color also sets bubbleColorMask and swaps the art. Blue, green, red
                // and yellow use their own prefabs, pink uses m_purplePrefab and purple uses
                // m_tealPrefab; any other value keeps the current art.
                switch (m_myColor)
                {
                    case BubbleColorMask.blue:
                        SetArt(m_bluePrefab, artPlacement);
                    break;

                    case BubbleColorMask.green:
                        SetArt(m_greenPrefab, artPlacement);
                        break;
                        
                    case BubbleColorMask.pink:
                        SetArt(m_purplePrefab, artPlacement);
                        break;

                    case BubbleColorMask.red:
                        SetArt(m_redPrefab, artPlacement);
                        break;

                    case BubbleColorMask.purple:
                        SetArt(m_tealPrefab, artPlacement);
                        break;

                    case BubbleColorMask.yellow:
                        SetArt(m_yellowPrefab, artPlacement);
                        break;
                }
            }
        }

        private bool ColorSet
        {
            get
            {
                return m_colorSet;
            }
            set
            {
                m_colorSet = value;
            }
        }

        public void SuperBoardChangeStart()
        {
        }

        /// <summary>
        /// After a super changes the board, the cloud rechecks its neighbors and schedules its pop
        /// if they are all gone.
        /// </summary>
        public void SuperRestoreVisuals()
        {
            PopIfNoNeighbours();
        }
    }
}
