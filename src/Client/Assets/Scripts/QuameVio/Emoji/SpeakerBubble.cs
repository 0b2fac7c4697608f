/*
 * Runs a rotating speaker that blasts along two hex directions and takes one of three
 * orientations. OnSpawn picks a random turn direction and resets the orientation. OnTurnEnd steps
 * BlastIndex by RotationDirection and rotates the art. Activate can be reached from Pop, a touch
 * or ScheduleActivate; it spawns the oriented effect, fans out three groups of cells, and
 * schedules pops or activations in them with growing delay. It then schedules its own pop, and
 * m_hasActivated blocks repeat activation until the next spawn.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace QuameVio.Emoji
{
	public class SpeakerBubble : BubbleShooter.BaseBubble, IPowerUp, BubbleShooter.IHandleTurnEnd, BubbleShooter.IHandleBubbleTouchBeforeActivation, ISchedulableActivation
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
		/// Kept so that CleanUpEffectInstance can return the pooled effect on the next activation
		/// or on despawn.
		/// </summary>
		private GameObject m_blastVFXInstance;

		private bool m_hasActivated;
		
		private int m_rotationDirection = 1;
		
		private int m_blastIndex;
		
		
		
		
		public override void OnSpawn()
		{
			SetArt(m_artPrefab, artPlacement);
			
			// Values 0 to 49 of the 100 possible give -1, so each direction has an even chance.
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				RotationDirection = -1;
			}
			else
			{
				RotationDirection = 1;
			}

			BlastIndex = 0;
			
			SetArt(m_artPrefab, artPlacement);
			UpdateTheArt();
			
			m_hasActivated = false;
			
			base.OnSpawn();
		}

		public override void OnDespawn ()
		{
			CleanUpEffectInstance ();

			base.OnDespawn ();
		}
		
		public int BlastIndex
		{
			get
			{
				return m_blastIndex;
			}
			set
			{
				// Wraps into 0 to 2: any value above 2 becomes 0 and any value below 0 becomes 2,
				// so steps of ±1 cycle through 0, 1, 2.
				m_blastIndex = value; 
				if (m_blastIndex > 2)
				{
					m_blastIndex = 0;
				}
				
				if (m_blastIndex < 0)
				{
					m_blastIndex = 2;
				}
			}
		}
		
		public int RotationDirection
		{
			get
			{
				return m_rotationDirection;
			}
			set
			{
				// Kept at -1 or 1; 0 becomes 1, and larger magnitudes are clamped.
				m_rotationDirection = value;
				
				if (m_rotationDirection == 0)
				{
					m_rotationDirection = 1;
				}
				
				if (m_rotationDirection > 1)
				{
					m_rotationDirection = 1;
				}
				
				if (m_rotationDirection < -1)
				{
					m_rotationDirection = -1;
				}
			}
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
			
			if(m_blastVFX)
			{
				CleanUpEffectInstance();
				// Placed at the art's world position and rotated for BlastIndex, then parented
				// with world placement kept.
				m_blastVFXInstance = QuameVio.BubbleShooter.PoolManager.GetInstance(m_blastVFX);
				m_blastVFXInstance.transform.position = artPlacement.transform.position;
				m_blastVFXInstance.transform.localScale = Vector3.one;
				m_blastVFXInstance.transform.rotation = GetActualAngleEffect();
				m_blastVFXInstance.transform.SetParent(transform, true);
			}
			
			if(m_blastSFX != null)
			{
				AudioManager.instance.PlaySoundEffect(m_blastSFX);
			}
			
			m_hasActivated = true;
			
			// Set Art back to scale 0 since it's visibility needs to cut out on pop.
			bubbleArt.transform.localScale = new Vector3(0f, 0f, 0f);
			
			int delayGroupCount = 3;
			
			// Group i holds the cells i+1 steps out along the two blast directions. Group 0 has 2
			// cells, group 1 up to 4 and group 2 up to 8; there are fewer where different paths
			// land on the same cell, since each HashSet keeps a position once.
			HashSet<VectorHex>[] positionsInGroups = new HashSet<VectorHex>[delayGroupCount];
			
			VectorHex[] blastDirections = GetBlastDirectionVectors(BlastIndex);
			
			for(int i = 0; i < positionsInGroups.Length; i++)
			{
				positionsInGroups[i] = new HashSet<VectorHex>();
				
				if(i == 0)
				{
					positionsInGroups[i].Add(Position + blastDirections[0]);
					positionsInGroups[i].Add(Position + blastDirections[1]);
				}
				else
				{
					foreach(VectorHex positionFromPrevGroup in positionsInGroups[i-1])
					{
						positionsInGroups[i].Add(positionFromPrevGroup + blastDirections[0]);
						positionsInGroups[i].Add(positionFromPrevGroup + blastDirections[1]);
					}
				}
				
			}
			
			float lastDelay = 0.0f;
			
			for(int asdf = 0; asdf < positionsInGroups.Length; asdf++)
			{
				HashSet<VectorHex> group = positionsInGroups[asdf];
				
				foreach(VectorHex position in group)
				{
					// Only the top bubble of each cell is targeted; empty cells are skipped and do
					// not count toward lastDelay.
					IBubble bubbleToPop = GetBubbleToPop(position);
					
					ISchedulableActivation schedulable = bubbleToPop as ISchedulableActivation;
					
					if(bubbleToPop != null)
					{
						// With the defaults, the groups fire at 0.25, 0.5 and 0.75 s.
						float delay = m_startDelay + asdf * m_intervalDelay;
						
						if(delay > lastDelay)
						{
							lastDelay = delay;
						}
						
						// Chained powerups are activated, the three super types are skipped, and
						// everything else is popped.
						if(schedulable != null)
						{
							schedulable.ScheduleActivate(delay);
						}
						else if (bubbleToPop as SplitChompSuper == null &&
						         bubbleToPop as SuperChompBubble == null &&
						         bubbleToPop as SuperBounceBubble == null)
						{
							bubbleToPop.SchedulePop(delay, true);
						}
					}
				}
			}
			
			// This bubble pops 0.3 s after the last group that hit something. That is 0.75 + 0.3 =
			// 1.05 s when the farthest group hits, or 0.3 s when nothing is hit.
			SchedulePop(lastDelay + 0.3f, false);
			
			base.Activate();
		}
		
		
		#region ISchedulableActivation implementation
		public void ScheduleActivate(float howMuchTime)
		{
			StartCoroutine(DoScheduleActivate(howMuchTime));
		}
		
		private IEnumerator DoScheduleActivate(float howMuchTime)
		{
			yield return new WaitForSeconds(howMuchTime);
			
			Activate();
		}			
		#endregion

		/// <summary>
		/// Each art angle is 180° off the matching effect angle: -180 and 0, -60 and 120, 60 and
		/// 240 for indices 0, 1 and 2.
		/// </summary>
		private Quaternion GetActualAngleArtwork()
		{
			Quaternion actualAngle = Quaternion.identity;
			
			if(BlastIndex == 0)
			{
				actualAngle = Quaternion.Euler(0f, 0f, -180);
			}
			else if(BlastIndex == 1)
			{
				actualAngle = Quaternion.Euler(0f, 0f, -60);
			}
			else
			{
				actualAngle = Quaternion.Euler(0f, 0f, 60);
			}
			
			return actualAngle;
		}
		
		private Quaternion GetActualAngleEffect()
		{
			Quaternion actualAngle = Quaternion.identity;
			
			if(BlastIndex == 0)
			{
				actualAngle = Quaternion.Euler(0f, 0f, 0);
			}
			else if(BlastIndex == 1)
			{
				actualAngle = Quaternion.Euler(0f, 0f, 120);
			}
			else
			{
				actualAngle = Quaternion.Euler(0f, 0f, 240);
			}
			
			return actualAngle;
		}
		
		private void UpdateTheArt()
		{
			artPlacement.localRotation = GetActualAngleArtwork();
		}
		
		private IBubble GetBubbleToPop(VectorHex positionToPop)
		{
			List<IBubble> cell = board.GetCells(positionToPop.col, positionToPop.row);
			
			if(cell != null && cell.Count > 0)
			{
				return cell[cell.Count - 1];
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Index 0 blasts down-left and down-right, index 1 right and up-right, and any other value
		/// left and up-left.
		/// </summary>
		private static VectorHex[] GetBlastDirectionVectors(int blastIndex)
		{
			switch (blastIndex)
			{
			case 0 :
				return new VectorHex[]{VectorHex.DownLeft, VectorHex.DownRight};
				
			case 1 :
				return new VectorHex[]{VectorHex.Right, VectorHex.UpRight};
				
			default:
				return new VectorHex[]{VectorHex.Left, VectorHex.UpLeft};
			}
		}

		private void CleanUpEffectInstance()
		{
			// Returns the current effect to the pool, if any, and forgets it so it is not pooled
			// twice.
			if (m_blastVFXInstance != null)
			{
				QuameVio.BubbleShooter.PoolManager.PoolObject(m_blastVFXInstance);
			}

			m_blastVFXInstance = null;
		}
		
		#region IHandleTurnEnd implementation
		public void OnTurnEnd ()
		{
			if (!isPopped && 
				!isScheduledToPop &&
				!isDropped)
			{
				// For example, index 2 with direction 1 becomes 3, which wraps to 0, and the art
				// turns to match.
				BlastIndex += RotationDirection;
				UpdateTheArt();
			}
		}
		#endregion			
		
		// Pops if we touch it.
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble)
		{
			// A touch on a poppable speaker activates it at once.
			if (!isPoppable) return;
			
			Activate();
		}
	}
}
