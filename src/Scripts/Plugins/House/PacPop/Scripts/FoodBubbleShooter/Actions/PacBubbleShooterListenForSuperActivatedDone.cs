/*
 * Checks IsSuperNext on enter and then every frame, and leaves the state once it becomes false.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	[ActionCategory("Pac Bubble Shooter")]
	public class PacBubbleShooterListenForSuperActivatedDone : PacBubbleShooterAction
	{
		public FsmEvent finishEvent;

		public override void OnEnter ()
		{
			base.OnEnter ();

			if(!this.pacBubbleShooter.IsSuperNext)
			{
				this.Fin();

				return;
			}
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();

			if(!this.pacBubbleShooter.IsSuperNext)
			{
				this.Fin();

				return;
			}
		}

		/// <summary>
		/// Sends finishEvent if one is set, and otherwise just ends the action.
		/// </summary>
		private void Fin()
		{
			if(this.finishEvent != null)
			{
				this.Fsm.Event(this.finishEvent);
			}
			else
			{
				this.Finish();
			}
		}
	}
}
