/*
 * Waits until the shooter stops rotating bubbles, checking on enter and each frame, then drops
 * unanchored bubbles and finishes.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	[ActionCategory("Ghost Attack Bubble Shooter")]
	public class GhostAttackBubbleShooterIsDoneRotating : GhostAttackShooterAction
	{

		public override void OnEnter ()
		{
			base.OnEnter ();

			if(!this.ghostAttackBubbleShooter.areBubblesRotating)
			{
				this.Fin();

				return;
			}
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();

			if(!this.ghostAttackBubbleShooter.areBubblesRotating)
			{
				this.Fin();

				return;
			}
		}

		/// <summary>
		/// The drop runs only after rotation has ended, and only once, because the action finishes
		/// right after it.
		/// </summary>
		private void Fin()
		{
			this.ghostAttackBubbleShooter.DropUnanchoredBubbles();
			this.Finish();
		}
	}
}
