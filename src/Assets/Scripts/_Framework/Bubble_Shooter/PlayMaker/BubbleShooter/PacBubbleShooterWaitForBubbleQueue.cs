/*
 * PlayMaker action that waits until the bubble shooter's queue holds at least one bubble, checking
 * on entry and then every update.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;

namespace QuameVio.BubbleShooter
{
    [ActionCategory("Bubble Shooter")]
    public class PacBubbleShooterWaitForBubbleQueue : BubbleShooterAction
    {
        public FsmEvent finishEvent;
        
        public override void OnEnter()
        {
            base.OnEnter();
            // Checking here lets the state move on right away when a bubble is already queued,
            // without waiting for an update.
            if (bubbleShooter.bubbleQueue.bubbleCount > 0)
            {
                Fin();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (bubbleShooter.bubbleQueue.bubbleCount > 0)
            {
                Fin();
            }
        }

        private void Fin()
        {
            // If no finish event is assigned, the action just marks itself finished.
            if (finishEvent != null)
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
