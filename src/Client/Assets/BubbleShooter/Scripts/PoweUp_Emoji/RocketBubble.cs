/*
 * Turns a bubble into a one-shot blast that clears a narrow column of cells, one row at a time, in
 * the rows with smaller row indices than its own. Activate can be reached from Pop, from a
 * scheduled activation or from a touch. It plays the sound and the effect, queues timed pops or
 * activations for the column through SetOffBubble, then schedules its own pop. m_hasActivated
 * makes every call after the first do nothing until OnSpawn clears it.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.Emoji
{
	public class RocketBubble : BaseBubble, IPowerUp, IHandleBubbleTouchBeforeActivation, ISchedulableActivation
	{
		[SerializeField]
		private GameObject m_artPrefab;
		
		[SerializeField]
		private GameObject m_blastVFX;

		[SerializeField]
		private AudioClip m_blastSFX;
		
		[SerializeField]
		private float m_startDelay = 0.25f;
		
		[SerializeField]
		private float m_intervalDelay = 0.25f;
		
		/// <summary>
		/// Number of rows PopBubbles walks, so the blast reaches row-1 through row-9.
		/// </summary>
		private const int SUPER_HEIGHT = 9;

		private bool m_hasActivated;
		
		public override void OnSpawn()
		{
			// Cleared on spawn so that a reused instance can activate again.
			m_hasActivated = false;
			
			SetArt(m_artPrefab, artPlacement);
			base.OnSpawn();
		}
		
		public override void Pop()
		{
			Activate();
			
			base.Pop();
		}
		
		public override void Activate()
		{
			if (m_hasActivated)
				return;
			
			m_hasActivated = true;
			
			if(m_blastSFX != null)
			{
				AudioManager.instance.PlaySoundEffect(m_blastSFX);
			}
			
			if(m_blastVFX)
			{
				GameObject vfxInstance = null;
				if(m_blastVFX.GetComponent<IPoolable>() != null)
				{
					vfxInstance = QuameVio.BubbleShooter.PoolManager.GetInstance(m_blastVFX);
				}
				else
				{
					vfxInstance = GameObject.Instantiate(m_blastVFX) as GameObject;
				}

				// Parenting first puts the effect at this bubble's local origin; detaching with
				// world placement kept leaves it there without following the bubble afterwards.
				vfxInstance.transform.SetParent(transform, true);

				vfxInstance.transform.localPosition = Vector3.zero;
				vfxInstance.transform.localScale = Vector3.one;

				vfxInstance.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);

				vfxInstance.transform.SetParent(null, true);
			}
			
			PopBubbles();
			
			SchedulePop(m_startDelay, false);
			
			base.Activate();
		}
		
		private void PopBubbles()
		{
			// Odd rows pair their own column with the one to the right (+1), even rows with the
			// one to the left (-1), for the rows that hit two cells.
			int direction = (row % 2 == 1) ? 1 : -1;
			
			for(int i = 1; i <= SUPER_HEIGHT; i++)
			{
				int targetRow = row - i;
				// Each row fires m_intervalDelay later than the one before; with 0.25, row-1 goes
				// at 0.25 s and row-9 at 2.25 s.
				float delay = i * m_intervalDelay;
				
				// Odd steps hit two cells and even steps hit one; from col 4 on odd row 7 the
				// targets are (5,6) and (4,6), then (4,5), then (5,4) and (4,4).
				if(i % 2 == 1)
				{
					SetOffBubble(VectorHex.FromColumnRowCoordinates(col + direction, targetRow), delay);
					SetOffBubble(VectorHex.FromColumnRowCoordinates(col, targetRow), delay);
				}
				else
				{
					SetOffBubble(VectorHex.FromColumnRowCoordinates(col, targetRow), delay);
				}
			}
		}
		
		private void SetOffBubble(VectorHex positionToPop, float delay)
		{
			IBubble bubbleToPop = GetBubbleToPop(positionToPop);
			// Powerups implementing ISchedulableActivation are activated after the delay, so their
			// own effects chain; the three super types listed are left alone; anything else is
			// popped.
			ISchedulableActivation schedulable = bubbleToPop as ISchedulableActivation;
			
			if(bubbleToPop != null)
			{
				if(schedulable != null)
				{
					schedulable.ScheduleActivate(delay);
				}
				else if (bubbleToPop as SplitChompSuper == null &&
				         bubbleToPop as SuperChompBubble == null &&
				         bubbleToPop as SuperBounceBubble == null)
				{
					bubbleToPop.SchedulePop(delay, false);
				}
			}
		}
		
		public void ScheduleActivate(float howMuchTime)
		{
			StartCoroutine(DoScheduleActivate(howMuchTime));
		}
		
		private IEnumerator DoScheduleActivate(float howMuchTime)
		{
			yield return new WaitForSeconds(howMuchTime);
			
			Activate();
		}
		
		private IBubble GetBubbleToPop(VectorHex positionToPop)
		{
			List<IBubble> cell = board.GetCells(positionToPop.col, positionToPop.row);
			
			if(cell != null && cell.Count > 0)
			{
				// Returns only the last bubble in the cell's list, or null for a missing or empty
				// cell.
				return cell[cell.Count - 1];
			}
			else
			{
				return null;
			}
		}

		// Pops if we touch it.
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble)
		{
			if (!isPoppable) return;
			
			Activate();
		}
	}
}
