/*
 * Base class for bubbles that carry a color. It can randomize or reset the color, pops connected
 * same-colored groups of three or more, and adds its level-data keys. Activate runs a
 * breadth-first search from this bubble over poppable, matching-color neighbors. It then schedules
 * every found cell to pop with a delay of 0.05 seconds per step of distance, so the group pops
 * outward in a wave. Randomize draws a color from the assigned randomizer, and Normalize clears
 * the color and shows a text tip.
 */
using System.Collections.Generic;
using UnityEngine;

using QuameVio.Basics;
using QuameVio.BubbleShooter.BoardTypes;

namespace QuameVio.BubbleShooter
{
    public class ColoredBubbleBase : BaseBubble, IRandomizable
    {
#region Fields

        [SerializeField] private bool m_isRandomizable = false;
        /// <summary>
        /// Shows a short tip naming the random type while no color is chosen; any color assignment
        /// blanks it.
        /// </summary>
        [SerializeField] private TextMesh randomBubbleText;

        protected ColorRandomizer m_colorRandomizer;

        [SerializeField] protected SequencialAudioSet m_popSFX;
        /// <summary>
        /// Created in Activate from the serialized set and played in Pop; kept out of
        /// serialization.
        /// </summary>
        [System.NonSerialized] public SequencialAudio currentPopSFX;

#endregion

#region Accessors

        public ColorRandomizer colorRandomizer
        {
            get
            {
                return m_colorRandomizer;
            }
            set
            {
                m_colorRandomizer = value;
            }
        }

        public virtual bool isLayer
        {
            get
            {
                return false;
            }
        }

        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return base.bubbleColorMask;
            }
            set
            {
                base.bubbleColorMask = value;
                if (randomBubbleText)
                {
                    randomBubbleText.text = string.Empty;
                }
            }
        }

        public bool isRandomizable
        {
            get
            {
                return m_isRandomizable;
            }
            set
            {
                m_isRandomizable = value;
            }
        }

        public RandomType randomType { get; set; }
        public bool isRandomComplement { get; set; }
        public RandomComplementMethod randomComplementMethod { get; set; }

#endregion

#region Public Methods

        public virtual void Randomize()
        {
            if (!isRandomizable)
            {
                return;
            }

            // Needs colorRandomizer to be assigned after spawn, because OnSpawn clears it. Plain
            // random colors come from GetRandomColor. Complement mode uses GetRandomComplementOnce
            // for notOnce and GetRandomComplementEach otherwise.
            if (!isRandomComplement)
            {
                bubbleColorMask = m_colorRandomizer.GetRandomColor();
            }
            else
            {
                if (randomComplementMethod == RandomComplementMethod.notOnce)
                {
                    bubbleColorMask = colorRandomizer.GetRandomComplementOnce();
                }
                else
                {
                    bubbleColorMask = colorRandomizer.GetRandomComplementEach();
                }
            }

            // Looks up a child TextMesh when none was serialized.
            if (randomBubbleText == null)
            {
                randomBubbleText = GetComponentInChildren<TextMesh>();
            }
            randomBubbleText.text = string.Empty;
        }

        public virtual void Normalize()
        {
            if (!isRandomizable)
            {
                return;
            }

            // Clearing the color first also blanks the tip through the setter, before the tip is
            // written below. The tip uses the randomizer's randomType, not this bubble's.
            bubbleColorMask = 0;
            string tipOfRandom = colorRandomizer.randomType.ToString().ToUpper();
            if (isRandomComplement)
            {
                // In complement mode, the tip's first letter becomes O for notOnce or E otherwise.
                // For example, a random type named Abc becomes "OBC" or "EBC" after upper-casing.
                tipOfRandom = (randomComplementMethod == RandomComplementMethod.notOnce ? 'O' : 'E') + tipOfRandom.Substring(1, tipOfRandom.Length - 1);
            }

            if (randomBubbleText == null)
            {
                randomBubbleText = GetComponentInChildren<TextMesh>();
            }
            randomBubbleText.text = tipOfRandom;
        }

        public override void Activate()
        {
            if(m_popSFX != null)
            {
                currentPopSFX = new SequencialAudio(m_popSFX.set);
            }

            List<BubbleDistance> connectedBubblesWithSameColors = GetConnectedBubblesWithSameColor(this);
            // A group smaller than three, counting this bubble, schedules nothing here;
            // base.Activate still runs.
            if (connectedBubblesWithSameColors.Count >= 3)
            {
                float pre = 0;
                float interval = 0.05f;
                foreach (BubbleDistance bubbleDistance in connectedBubblesWithSameColors)
                {
                    List<IBubble> cells = board.GetCells(bubbleDistance.bubble.col, bubbleDistance.bubble.row);
                    foreach (IBubble cell in cells)
                    {
                        // The delay is 0.05 s per step from this bubble: distance 0 pops at once
                        // and distance 3 after 0.15 s. Every bubble stacked in that cell gets the
                        // same delay.
                        cell.SchedulePop(pre + interval * bubbleDistance.distance, false);
                    }
                }
            }

            base.Activate();
        }

        /// <summary>
        /// Breadth-first search from firstBubble that returns each reached bubble with its step
        /// distance, starting at 0. It returns an empty list when the start has no color or is not
        /// poppable.
        /// </summary>
        private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
        {
            List<BubbleDistance> result = new List<BubbleDistance>();

            HashSet<IBubble> checkedBubbles = new HashSet<IBubble>();
            List<BubbleDistance> toCheckBubbles = new List<BubbleDistance>();
            // Mirrors toCheckBubbles so a queued bubble is not added twice; both lists are removed
            // from the front together.
            List<IBubble> inQueueBubbles = new List<IBubble>();

            // Safe guard cases
            if (!firstBubble.bubbleColorMask.HasColor())
            {
                return result;
            }
            if (!firstBubble.isPoppable)
            {
                return result;
            }
            
            toCheckBubbles.Add(new BubbleDistance(firstBubble, 0));
            inQueueBubbles.Add(firstBubble);
            GridPosition[] neighborIndices = new GridPosition[6] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), };
            
            while(toCheckBubbles.Count > 0)
            {
                BubbleDistance checkedBubble = toCheckBubbles[0];
                result.Add(checkedBubble);
                checkedBubbles.Add(checkedBubble.bubble);

                toCheckBubbles.RemoveAt(0);
                inQueueBubbles.RemoveAt(0);
                board.GetNeighborIndices(checkedBubble.bubble.col, checkedBubble.bubble.row, neighborIndices);
                foreach (GridPosition neighborIndex in neighborIndices)
                {
                    if (!board.IsValidGridPosition(neighborIndex))
                    {
                        continue;
                    }

                    // Only the first bubble in a neighboring cell is tested and may join the
                    // group.
                    List<IBubble> bubbles = board.GetCells(neighborIndex.col, neighborIndex.row);
                    if (bubbles.Count > 0)
                    {
                        IBubble neighbor = bubbles[0];
                        if (neighbor == null)
                        {
                            continue;
                        }
                        if (!neighbor.isPoppable)
                        {
                            continue;
                        }
                        if (checkedBubbles.Contains(neighbor) || inQueueBubbles.Contains(neighbor))
                        {
                            continue;
                        }
                        if (neighbor.isScheduledToPop)
                        {
                            continue;
                        }
                        // Color is matched against the bubble being expanded, not against the
                        // start, using the mask's IsColor test.
                        if (!neighbor.bubbleColorMask.IsColor(checkedBubble.bubble.bubbleColorMask))
                        {
                            continue;
                        }

                        toCheckBubbles.Add(new BubbleDistance(neighbor, checkedBubble.distance + 1));
                        inQueueBubbles.Add(neighbor);
                    }

                }
            }
            
            return result;
        }

        #endregion

#region GameDataBase Overrides

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            Dictionary<string, string> kvAndPmapping = base.KeyAndPropertyNameMapping();
            // Adds this class's level-data keys to the base mapping. Each key names the property
            // its value is read into.
            kvAndPmapping.Add("colorMask", PropertyHelper<BaseBubble>.GetProperty(x => x.bubbleColorMask).Name);
            kvAndPmapping.Add("isRandomizable", PropertyHelper<ColoredBubble>.GetProperty(x => x.isRandomizable).Name);
            kvAndPmapping.Add("randomType", PropertyHelper<ColoredBubble>.GetProperty(x => x.randomType).Name);
            kvAndPmapping.Add("isRandomComplement", PropertyHelper<ColoredBubble>.GetProperty(x => x.isRandomComplement).Name);
            kvAndPmapping.Add("randomComplementMethod", PropertyHelper<ColoredBubble>.GetProperty(x => x.randomComplementMethod).Name);
            return kvAndPmapping;
        }

        #endregion

#region BaseBubble Overrides

        public override void Pop()
        {
            // Plays the sequence created by the last Activate. A bubble popped without having been
            // activated only logs a warning.
            if (currentPopSFX != null)
            {
                currentPopSFX.Play();
            }
            else
            {
                Debug.LogWarning("No sound found for sequencial pop.");
            }
            base.Pop();
        }

        public override void OnSpawn()
        {
            // Clears any randomizer from a previous use before the base spawn runs. It must be
            // assigned again before Randomize or Normalize.
            m_colorRandomizer = null;
            base.OnSpawn();
        }

        public override void OnDespawn()
        {
            // Clears the anchor flag before the base despawn runs.
            isAnchor = false;
            base.OnDespawn();
        }

        #endregion

    }

    /// <summary>
    /// Pairs a bubble with its step count from the search start; Activate uses it to stagger pop
    /// delays.
    /// </summary>
    public struct BubbleDistance
    {
        public IBubble bubble;
        public int distance;

        public BubbleDistance(IBubble bubble, int distance)
        {
            this.bubble = bubble;
            this.distance = distance;
        }
    }
}
