/*
 * Implements a balloon that, when activated, recolors the colored bubbles up to two hex steps away
 * to a stored color mask and activates them after a short delay. The mask comes from the color of
 * the bubble thrown at it. When that bubble has no color, the mask is picked at random from the
 * active color table. Activate runs once per spawn and Pop runs once, each guarded by its own
 * flag. An activation that doesn't come from Pop schedules the balloon's own pop. ShiftNeighbors
 * does the neighbor search using a shared buffer and GetBubbleToPop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;

namespace QuameVio.Emoji
{
    public class WaterBalloonBubble : ColoredBubble, IPowerUp, IHandleBubbleTouchBeforeActivation, ISchedulableActivation, IHandleBubbleThrown
    {
        [SerializeField] private float m_startDelay = 0.25f;
        [SerializeField] private float m_intervalDelay = 0.25f;
        [SerializeField] private GameObject m_artPrefab;
        [SerializeField] private GameObject m_blastVFX;
        private const int SUPER_HEIGHT = 9;

        /// <summary>
        /// m_hasActivated keeps the blast to one run. m_hasPopped keeps Pop to one run and tells
        /// Activate whether it was reached through Pop.
        /// </summary>
        private bool m_hasActivated = false;
		private bool m_hasPopped = false;

        public BubbleColorMask potentialMask;

        /// <summary>
        /// Shared six-entry buffer that GetNeighborsNonAlloc refills on every call.
        /// </summary>
        private QuameVio.BubbleShooter.VectorHex[] neighborIndices = new QuameVio.BubbleShooter.VectorHex[] {new QuameVio.BubbleShooter.VectorHex(), new QuameVio.BubbleShooter.VectorHex(),
                                                               new QuameVio.BubbleShooter.VectorHex(), new QuameVio.BubbleShooter.VectorHex(),
                                                               new QuameVio.BubbleShooter.VectorHex(), new QuameVio.BubbleShooter.VectorHex() };


        public override void OnSpawn()
        {
            // Flags and mask are reset before the base spawn, so a reused balloon starts with no
            // color and no activation.
            potentialMask = BubbleColorMask.none;
            m_hasActivated = false;
            m_hasPopped = false;
            SetArt(m_artPrefab, artPlacement);
            base.OnSpawn();
        }

        public override void Pop()
        {
			if(!m_hasPopped)
			{
				// The flag is set before Activate, so Activate skips its own sound and its own
				// scheduled pop.
				m_hasPopped = true;
	            Activate();

	            base.Pop();
			}
        }

        public override void Activate()
        {
            if (m_hasActivated)
                return;

            m_hasActivated = true;

			// The pop sound only plays when activation doesn't come from Pop.
			if(popSfx != null && !m_hasPopped)
			{
				AudioManager.instance.PlaySoundEffect(popSfx);
			}

            if (m_blastVFX)
            {
                GameObject temp = null;
                if (m_blastVFX.GetComponent<IPoolable>() != null)
                {
                    temp = PoolManager.GetInstance(m_blastVFX);
                }
                else
                {
                    temp = Instantiate(m_blastVFX);
                }

                temp.transform.SetParent(this.transform, true);
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localScale = Vector3.one;
                // The effect is tilted -90 degrees about X, then detached at this position.
                temp.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
                temp.transform.SetParent(null, true);
            }

            ShiftNeighbors();

            // Activation by touch or by schedule still ends with this balloon scheduled to pop.
            if(!m_hasPopped)
            {
                SchedulePop(0f);
            }

            base.Activate();
        }

        public void OnBubbleThrown(IBubble bubble)
        {
            var coloredBubble = bubble as ColoredBubble;
            if (coloredBubble != null)
            {
                // Takes the thrown bubble's color.
                potentialMask = coloredBubble.bubbleColorMask;
            }
            else // Default value
            {
                // Random.Range with int arguments excludes the upper bound, so values 0 to 3
                // select one of the four table colors.
                int placeHolderRand = Random.Range(0, 4);
                switch (placeHolderRand)
                {
                    case 0:
                        potentialMask = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().m_activeColorTable.R1_Color;
                        break;
                    case 1:
                        potentialMask = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().m_activeColorTable.R2_Color;
                        break;
                    case 2:
                        potentialMask = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().m_activeColorTable.R3_Color;
                        break;
                    case 3:
                        potentialMask = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().m_activeColorTable.R4_Color;
                        break;
                    default:
                        potentialMask = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().m_activeColorTable.R1_Color;
                        break;
                }
            }
        }

        private void ShiftNeighbors()
        {
            QuameVio.BubbleShooter.VectorHex[] directNeighbors = new QuameVio.BubbleShooter.VectorHex[6];
            List<QuameVio.BubbleShooter.VectorHex> allNeeededNeighbors = new List<QuameVio.BubbleShooter.VectorHex>();

            // First pass: the six direct neighbors.
            Position.GetNeighborsNonAlloc(neighborIndices);
            allNeeededNeighbors.AddRange(neighborIndices);

            // Copied out because the shared buffer is overwritten while each direct neighbor's own
            // neighbors are read.
            for (int i = 0; i < neighborIndices.Length; i++)
            {
                directNeighbors[i] = neighborIndices[i];
            }

            for (int i = 0; i < directNeighbors.Length; i++)
            {
                // Only valid direct neighbors are expanded, which reaches cells up to two steps
                // away; the list can contain repeats and this balloon's own cell.
                if (!board.IsValidGridPosition(directNeighbors[i]))
                {
                    continue;
                }
                directNeighbors[i].GetNeighborsNonAlloc(neighborIndices);
                allNeeededNeighbors.AddRange(neighborIndices);
            }

            for (int i = 0; i < allNeeededNeighbors.Count; i++)
            {
                if (!board.IsValidGridPosition(allNeeededNeighbors[i]))
                {
                    continue;
                }

                // Water balloons, this one included, are excluded. Every other colored bubble
                // takes the mask and activates after m_startDelay + m_intervalDelay, which is 0.5
                // s with the defaults.
                var coloredBubble = GetBubbleToPop(allNeeededNeighbors[i]) as ColoredBubble;
                var waterBubble = GetBubbleToPop(allNeeededNeighbors[i]) as WaterBalloonBubble;
                if (coloredBubble != null && waterBubble == null)
                {
                    coloredBubble.bubbleColorMask = potentialMask;
                    ScheduleActivate(coloredBubble, m_startDelay + m_intervalDelay);
                }
            }
        }

        public void ScheduleActivate(float howMuchTime)
        {
            StartCoroutine(DoScheduleActivate(this, howMuchTime));
        }

        /// <summary>
        /// Delayed activation of any bubble, with the coroutine running on this balloon.
        /// </summary>
        public void ScheduleActivate(IBubble bubble, float howMuchTime)
        {
            StartCoroutine(DoScheduleActivate(bubble, howMuchTime));
        }

        private IEnumerator DoScheduleActivate(IBubble bubble, float howMuchTime)
        {
            yield return new WaitForSeconds(howMuchTime);
            bubble.Activate();
        }

        private IBubble GetBubbleToPop(QuameVio.BubbleShooter.VectorHex positionToPop)
        {
            // Last bubble listed in the cell, or null for an empty or missing cell.
            var cells = board.GetCells(positionToPop.col, positionToPop.row);
            if (cells != null && cells.Count > 0)
            {
                return cells[cells.Count - 1];
            }

            return null;
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            // A touch activates the balloon, and Activate then schedules the pop.
            if (isPoppable == false)
            {
                return;
            }

            Activate();
        }
    }
}
