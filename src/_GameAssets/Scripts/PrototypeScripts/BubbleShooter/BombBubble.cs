/*
 * A power-up bubble that goes off when touched, when hit by a super pop or through a chained
 * schedule. It then schedules each bubble in its six neighboring cells to pop or activate after a
 * short interval, and pops itself. Neighbors that support scheduled activation are chained through
 * ScheduleActivate. ScheduleActivate locks the board until the delayed Activate runs. UnlockBoard
 * is also called from Activate, Pop and OnDespawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using QuameVio.Emoji;

namespace QuameVio.BubbleShooter
{
    public class BombBubble : BaseBubble, IPowerUp, IHandleBubbleTouchBeforeActivation, IHandleBubbleTouchAfterActivation, ISchedulableActivation
    {
#region Fields
        [SerializeField] private GameObject m_artPrefab;
        /// <summary>
        /// Picks which touch callback sets off the bomb: true means before activation, false means
        /// after. The other callback returns at once.
        /// </summary>
        [SerializeField] private bool m_activateBefore = false;
        /// <summary>
        /// Ensures repeated chain requests start only one delayed activation per spawn; reset in
        /// OnSpawn.
        /// </summary>
        private bool scheduled = false;

        VectorHex[] neighborIndices = new VectorHex[6] { new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), };

        /// <summary>
        /// Delay in seconds given to each neighbor's scheduled pop or activation.
        /// </summary>
        [SerializeField] private float m_chainInterval = 0.2f;
#endregion

#region BaseBubble Overrides

        public override void OnSpawn()
        {
            SetArt(m_artPrefab, artPlacement);
            scheduled = false;
            base.OnSpawn();
        }

        public override void OnDespawn()
        {
            UnlockBoard();
            base.OnDespawn();
        }

        #endregion

#region IHandleBubbleTouchBeforeActivation Methods

        public override void Pop()
        {
            UnlockBoard();
            base.Pop();
        }

        /// <summary>
        /// A super pop sets off the bomb instead of popping it directly; Activate ends by popping
        /// it.
        /// </summary>
        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
        {
            Activate();
        }

        public void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (!m_activateBefore)
            {
                return;
            }

            if (!isScheduledToPop)
            {
                Activate();
            }
        }

        #endregion

#region IHandleBubbleTouchAfterActivation Methods

        public void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            if (m_activateBefore)
            {
                return;
            }

            if (!isScheduledToPop)
            {
                Activate();
            }
        }

        #endregion

#region IPowerUp Methods

        public override void Activate()
        {
            // Fills the reused buffer with the six hex neighbors. Positions off the board and null
            // cell lists are skipped.
            Position.GetNeighborsNonAlloc(neighborIndices);
            for (int i = 0; i < neighborIndices.Length; i++)
            {
                if (!board.IsValidGridPosition(neighborIndices[i]))
                {
                    continue;
                }

                List<IBubble> cells = board.GetCells(neighborIndices[i]);
                if (cells == null)
                {
                    continue;
                }

                foreach (IBubble bubble in cells)
                {
                    // Bubbles already scheduled, popped, dropped or not poppable are left alone.
                    if (bubble.isScheduledToPop || !bubble.isPoppable || bubble.isDropped || bubble.isPopped)
                    {
                        continue;
                    }

                    // Neighbors that can be scheduled, such as another bomb, are chained by
                    // delayed activation rather than popped.
                    ISchedulableActivation schedulableActivationBubble = bubble as ISchedulableActivation;
                    if (schedulableActivationBubble != null)
                    {
                        schedulableActivationBubble.ScheduleActivate(m_chainInterval);
                        continue;
                    }
                    else
                    {
                        // The listed super bubble types are neither activated nor popped by the
                        // blast.
                        if (bubble as SplitChompSuper != null || bubble as SuperChompBubble != null || bubble as SuperBounceBubble != null)
                        {
                            continue;
                        }
                        else
                        {
                            bubble.SchedulePop(m_chainInterval, false);
                        }
                    }
                }
            }
        
            UnlockBoard();
            Pop();
        }

        #endregion

#region ISchedulableActivation Methods

        public void ScheduleActivate(float howMuchTime)
        {
            if (!scheduled)
            {
                scheduled = true;
                LockBoard();
                // The board stays locked for the length of the delay; Activate unlocks it just
                // before popping.
                StartCoroutine(DoScheduleActivate(howMuchTime));
            }
        }

        System.Collections.IEnumerator DoScheduleActivate(float howMuchTime)
        {
            yield return new WaitForSeconds(howMuchTime);
            Activate();
        }
        #endregion


    }

}
