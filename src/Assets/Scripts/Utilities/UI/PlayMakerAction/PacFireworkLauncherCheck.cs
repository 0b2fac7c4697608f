/*
 * PlayMaker action that holds its state until the firework launcher stops popping bubbles,
 * checking once on entering and then on every update, and then either sends the finish event or
 * finishes the state.
 */
using HutongGames.PlayMaker;
using QuameVio.Emoji;
using QuameVio.PacPop;
using UnityEngine;



namespace QuameVio.BubbleShooter
{
	[ActionCategory("Bubble Shooter")]
	public class PacFireworkLauncherWaitForPoppingToEnd : PacBubbleShooterAction
	{
		public FsmEvent finishEvent = null;

		PacBubbleFireworkLauncher m_pacFireworkLauncher = null;

		public override void OnEnter()
		{
			base.OnEnter();

			m_pacFireworkLauncher = pacBubbleShooter.bubbleFireworkLauncher as PacBubbleFireworkLauncher;

			if(!m_pacFireworkLauncher.areBubblesPopping)
			{
				Fin();
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if(m_pacFireworkLauncher != null && !m_pacFireworkLauncher.areBubblesPopping)
			{
				Fin();
			}
		}

		/// <summary>
		/// When a finish event is set, it is sent instead of calling Finish.
		/// </summary>
		void Fin()
		{
			if(finishEvent != null)
			{
				Fsm.Event(finishEvent);
			}
			else
			{
				Finish();
			}
		}
	}
}
