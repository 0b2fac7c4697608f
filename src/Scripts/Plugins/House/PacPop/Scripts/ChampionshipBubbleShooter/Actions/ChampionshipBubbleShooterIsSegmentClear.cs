/*
 * Sends yesEvent only when the segment is clear and bonus mode is off; every other case sends
 * noEvent.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using DG.Tweening;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
    [ActionCategory("Championship Bubble Shooter")]
    public class ChampionshipBubbleShooterIsSegmentClear : ChampionshipBubbleShooterAction
    {
        public FsmEvent yesEvent;
        public FsmEvent noEvent;

        public override void OnEnter()
        {
            base.OnEnter();
			if(this.championshipBubbleShooter.IsSegmentClear())
			{

				// A clear segment in bonus mode still counts as not clear.
				if(!this.championshipBubbleShooter.IsBonusModeEnabled)
				{
					this.Fsm.Event(this.yesEvent);
				}
				else
				{
					this.Fsm.Event(this.noEvent);
				}

				return;
			}

			this.Fsm.Event(this.noEvent);
        }
    }
}
