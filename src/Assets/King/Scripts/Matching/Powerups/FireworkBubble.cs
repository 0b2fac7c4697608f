/*
 * Once activated, schedules pops or activations along four cells diagonally up-left or up-right,
 * one step per interval. It then does the same for the ring around the last cell and schedules its
 * own pop. The direction is chosen at each turn start from the bubble's column relative to half
 * the board width, and the art is mirrored for left. A flag keeps activation from pop, touch or a
 * scheduled activation to a single run per spawn.
 */
using System.Collections;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
	/// <summary>
	/// Pops the bubbles along a diagonal line going up from it and those around the end of that line.
	/// Visual is a firework.
	/// </summary>
	public class FireworkBubble : BaseBubble, IPowerUp, IHandleBubbleTouchBeforeActivation, ISchedulableActivation, IHandleTurnStart
	{
		[SerializeField]
		private GameObject m_artPrefab;

		[SerializeField]
		private GameObject m_blastVFX;

		/// <summary>
		/// With RANGE 4 and an interval of 0.25, the line cells are hit at 0.25, 0.5, 0.75 and 1.0
		/// s, and the ring around the fourth cell at 1.0 s.
		/// </summary>
		private const int RANGE = 4;

		private VectorHex[] neighborIndices = new VectorHex[] 
		{
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex()
		};

		[SerializeField]
		private float m_startDelay = 0.25f;

		[SerializeField]
		private float m_intervalDelay = 0.25f;

		/// <summary>
		/// Stays false (up-right) until OnTurnStart runs.
		/// </summary>
		private bool m_shootLeft;
		private bool m_hasActivated = false;

		public override void OnSpawn()
		{
			this.m_hasActivated = false;
			this.SetArt(this.m_artPrefab, this.artPlacement);
			base.OnSpawn();
		}

		public void OnTurnStart()
		{
			// For example, with colCount 10, column 6 shoots left but column 5 does not, since 5 >
			// 5 is false.
			m_shootLeft = Position.col > board.colCount / 2; 
			if(m_shootLeft)
			{
				this.artPlacement.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
		}

        public override void Pop()
        {
            // Activates before the base pop; the flag in Activate keeps later calls from repeating
            // the blast.
            Activate();
            base.Pop();
        }

		public override void Activate()
		{
			if (this.m_hasActivated)
			{
				return;
			}
			this.m_hasActivated = true;
			if (popSfx != null)
			{
				AudioManager.instance.PlaySoundEffect(popSfx);
			}
			// Pooled when the prefab has an IPoolable component, otherwise instantiated. It is
			// parented to snap to the bubble's position and scale, tilted 30° for left or -30° for
			// right, then detached with its world transform kept so it no longer follows the
			// bubble.
			if (m_blastVFX)
			{
				GameObject firework = null;
				if (m_blastVFX.GetComponent<IPoolable>() != null)
					firework = PoolManager.GetInstance(m_blastVFX);
				else
					firework = Instantiate(m_blastVFX);
				
				firework.transform.SetParent(this.transform, worldPositionStays: true);
				firework.transform.localPosition = Vector3.zero;
				firework.transform.localScale = Vector3.one;
				firework.transform.rotation = Quaternion.Euler(0f, 0f, 30f);

				if(!m_shootLeft)
				{
					firework.transform.rotation = Quaternion.Euler(0f, 0f, -30f);
				}
				firework.transform.SetParent(null, worldPositionStays: true);
			}

			PopBubbles();
			// Its own pop is scheduled after m_startDelay, once every target has been scheduled.
			SchedulePop(m_startDelay);
			base.Activate();
		}
		
		private void PopBubbles()
		{
			VectorHex aimHex = Position;
			float delay = 0;
			for (int i = 1; i <= RANGE; i++)
			{
				delay = i * m_intervalDelay;
				if (m_shootLeft) // up left
				{
					aimHex += VectorHex.UpLeft;
				}
				else // up right
				{
					aimHex += VectorHex.UpRight;
				}
				this.SetOffBubble(aimHex, delay);
			}

			// Ring cells off the board are skipped; the rest share the delay of the last line
			// step.
			aimHex.GetNeighborsNonAlloc(this.neighborIndices);
			for (int i = 0; i < this.neighborIndices.Length; i++)
			{
				if (!this.board.IsValidGridPosition(this.neighborIndices[i]))
				{
					continue;
				}
				this.SetOffBubble(this.neighborIndices[i], delay);
			}
		}

		private void SetOffBubble(VectorHex positionToPop, float delay)
		{
			// Targets only the last bubble in the cell's list; an empty cell does nothing.
			IBubble bubbleToPop = this.GetBubbleToPop(positionToPop);

			ISchedulableActivation bubbleShouldActivate = bubbleToPop as ISchedulableActivation;
			if (bubbleToPop != null)
			{
				// Bubbles that support scheduled activation, other fireworks included, are
				// activated so the blast chains. SplitChompSuper, SuperChompBubble and
				// SuperBounceBubble are left untouched, and every other bubble gets a scheduled
				// pop.
				if (bubbleShouldActivate != null)
				{
					bubbleShouldActivate.ScheduleActivate(delay);
				}
				else if (bubbleToPop as SplitChompSuper == null && bubbleToPop as SuperChompBubble == null &&
						 bubbleToPop as SuperBounceBubble == null)
				{
					bubbleToPop.SchedulePop(delay);
				}
			}
		}

		public void ScheduleActivate(float howMuchTime)
		{
			StartCoroutine(DoScheduleActivate(howMuchTime));
		}

		private IEnumerator DoScheduleActivate(float howMuchTime)
		{
			// WaitForSeconds uses scaled game time.
			yield return new WaitForSeconds(howMuchTime);
			this.Activate();
		}

        private IBubble GetBubbleToPop(VectorHex positionToPop)
        {
            var cellBubbles = board.GetCells(positionToPop.col, positionToPop.row);
            // Returns null for a null or empty cell list, otherwise the last bubble.
            if (cellBubbles != null && cellBubbles.Count > 0)
            {
                return cellBubbles[cellBubbles.Count - 1];
            }

            return null;
        }

		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble) 
		{
			// A touch before activation fires the blast only while the bubble is poppable.
			if (!this.isPoppable)
			{
				return;
			}
			Activate();
		}
	}
}
