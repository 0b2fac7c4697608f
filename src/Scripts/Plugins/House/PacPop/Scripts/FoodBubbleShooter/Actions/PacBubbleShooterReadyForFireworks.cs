/*
 * Ends once the shooter reports that no bubbles are popping, checking on every update after entry.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.PacPop
{
	[ActionCategory("Pac Bubble Shooter")]
	public class PacBubbleShooterReadyForFireworks : PacBubbleShooterAction
	{
		private bool m_readyToCount;
		private float m_timeElapsed;

		public override void OnEnter ()
		{
			base.OnEnter ();
			m_readyToCount = true;
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			// The flag is cleared on finish, so no more checks run until the state is entered
			// again.
			if (m_readyToCount)
			{
				m_timeElapsed += Time.deltaTime;
				if (!this.pacBubbleShooter.areBubblesPopping)
				{
					m_readyToCount = false;
					m_timeElapsed = 0;
					this.Finish();
				}
			}
		}
	}
}
