/*
 * Implements a blast that sweeps left and right along this bubble's row, hitting pairs of cells
 * step by step outward with growing delays. Activate runs once per spawn. It plays a sound and a
 * detached effect, builds ten pairs of cells on either side, and for the last bubble listed in
 * each cell either schedules an activation or schedules a pop. It then schedules its own pop just
 * after the last hit. Pop, the touch handler and ScheduleActivate all lead into Activate.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class WaveBlastBubble : BaseBubble, IPowerUp, IHandleBubbleTouchBeforeActivation, ISchedulableActivation
    {
        [SerializeField] private float m_startDelay = 0.25f;
        [SerializeField] private float m_intervalDelay = 0.25f;

        [SerializeField] private GameObject m_artPrefab;
        [SerializeField] private GameObject m_blastVFX;
        [SerializeField] private AudioClip m_blastSFX;

        private bool m_hasActivated = false;

        public override void OnSpawn()
        {
            // Reset before the base spawn so the blast can run again after a respawn.
            m_hasActivated = false;
            SetArt(m_artPrefab, artPlacement);
            base.OnSpawn();
        }

        public override void Pop()
        {
            // Pop always runs the blast first; on a bubble that has already activated, Activate
            // returns at once.
            Activate();
            base.Pop();
        }

        public override void Activate()
        {

            if (m_hasActivated)
                return;

            m_hasActivated = true;

            if (m_blastSFX != null)
            {
                AudioManager.instance.PlaySoundEffect(m_blastSFX);
            }

            if (m_blastVFX)
            {
                GameObject temp = null;
                // Poolable effects come from the pool; all others are instantiated.
                if (m_blastVFX.GetComponent<IPoolable>() != null)
                {
                    temp = PoolManager.GetInstance(m_blastVFX);
                }
                else
                {
                    temp = Instantiate(m_blastVFX);
                }

                // Parenting first places the effect at this bubble's position. Unparenting with
                // the world position kept leaves it there, independent of this bubble.
                temp.transform.SetParent(this.transform, true);
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localScale = Vector3.one;
                temp.transform.rotation = Quaternion.identity;
                temp.transform.SetParent(null, true);
            }

            // Ten steps, where step i holds the cells i + 1 positions to the left and to the right
            // on the same row.
            HashSet<VectorHex>[] arrayOfPatterns = new HashSet<VectorHex>[10];

            VectorHex neighbourLeft = Position;
            VectorHex neighbourRight = Position;

            for (int i = 0; i < arrayOfPatterns.Length; i++)
            {
                arrayOfPatterns[i] = new HashSet<VectorHex>();
                neighbourLeft += VectorHex.Left;
                neighbourRight += VectorHex.Right;

                arrayOfPatterns[i].Add(neighbourRight);
                arrayOfPatterns[i].Add(neighbourLeft);
            }

            // Tracks the largest delay used. This bubble's own pop is scheduled 0.3 s after it, or
            // at 0.3 s when no cell held a bubble.
            float lastExplotion = 0;
            for (int i = 0; i < arrayOfPatterns.Length; i++)
            {
                var bubblesInPattern = arrayOfPatterns[i];

                foreach (var bubbleInPattern in bubblesInPattern)
                {
                    var currBubble = GetBubbleToPop(bubbleInPattern);
                    var schedulableBubble = currBubble as ISchedulableActivation;
                    if (currBubble != null)
                    {
                        // The delay grows per step. Example: with the default 0.25 delays, step 0
                        // hits at 0.25 s and step 9 at 2.5 s.
                        var temp = m_startDelay + (i * m_intervalDelay);
                        if (temp > lastExplotion)
                        {
                            lastExplotion = temp;
                        }
                        // Bubbles that support scheduled activation are activated rather than
                        // popped; the listed super types are left untouched.
                        if (schedulableBubble != null)
                        {
                            schedulableBubble.ScheduleActivate(temp);
                        }
                        else if (currBubble as SplitChompSuper != null ||
                            currBubble as SuperChompBubble != null ||
                            currBubble as SuperBounceBubble != null) // Don't include super types that already process this properly.
                        {
                    
                        }
                        else
                        {
                            currBubble.SchedulePop(temp);
                        }
                    }
                }
            }

            // we need to add some extra time in case the final chomps running
            SchedulePop(lastExplotion + 0.3f);

            base.Activate();
        }

        public void ScheduleActivate(float howMuchTime)
        {
            // Because of Activate's guard, extra scheduled activations do nothing.
            StartCoroutine(DoScheduleActivate(howMuchTime));
        }

        private IEnumerator DoScheduleActivate(float howMuchTime)
        {
            yield return new WaitForSeconds(howMuchTime);

            Activate();
        }

        private IBubble GetBubbleToPop(VectorHex positionToPop)
        {
            // Returns the last bubble listed in the cell, or null for an empty or missing cell.
            var cells = board.GetCells(positionToPop.col, positionToPop.row);
            if (cells != null && cells.Count > 0)
            {
                return cells[cells.Count - 1];
            }

            return null;
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            // A touch only activates; the bubble's own pop comes from the pop scheduled inside
            // Activate.
            if (isPoppable == false)
            {
                return;
            }

            Activate();
        }
    }
}
