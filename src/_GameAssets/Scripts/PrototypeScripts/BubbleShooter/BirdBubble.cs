/*
 * A bubble that pops when touched and also reacts to other pops. After any pop, it checks its six
 * hex neighbors. Once no living neighbor of a different bubble type is left, it schedules its own
 * pop in 0.7 seconds.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BirdBubble : BaseBubble, IHandleBubbleTouchBeforeActivation, IHandleBubblePop
    {
#region Fields

        /// <summary>
        /// Reused buffer for the six neighbor positions, so the check after every pop allocates
        /// nothing.
        /// </summary>
        GridPosition[] neighborIndices = new GridPosition[] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), };
        [SerializeField] private GameObject artPrefab;

#endregion

#region IHandleBubbleTouchBeforeActivation Methods

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if(!isPoppable)
            {
                return;
            }

            Pop();
        }

#endregion

#region IHandleBubblePop Methods

        public virtual void OnBubblePopped(IBubble bubble)
        {
            // Bubbles already gone, dropped or already scheduled return early, so repeated pop
            // events schedule this one at most once.
            if (isPopped || isDropped || isScheduledToPop)
            {
                return;
            }
            
            bool isNeighborAlive = false;
            board.GetNeighborIndices(col, row, neighborIndices);
            foreach (GridPosition neighborIndex in neighborIndices)
            {
                // Only the cell's entry at index 0 is checked. Neighbors of the same bubble type
                // never count as alive, so a cluster of these bubbles can clear together.
                IBubble neighbor = board.GetCell(neighborIndex, 0);
                if (neighbor != null && !neighbor.isPopped && neighbor.bubbleType != this.bubbleType)
                {
                    isNeighborAlive = true;
                    break;
                }
            }

            if (!isNeighborAlive)
            {
                SchedulePop(0.7f, false);
            }
        }

        public virtual void OnBubblePopEnded(IBubble bubble)
        {
        }

        #endregion

#region BaseBubble Overrides

        public override void OnSpawn()
        {
            SetArt(artPrefab, artPlacement);
            base.OnSpawn();
        }

        #endregion
    }
}
