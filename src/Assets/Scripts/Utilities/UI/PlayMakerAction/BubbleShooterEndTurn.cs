/*
 * Ends the shooter's turn and finishes once the shooter raises TurnEndEvent: the handler only sets
 * a flag, OnUpdate checks that flag, and OnExit detaches the handler.
 */
using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterEndTurn : BubbleShooterAction
    {
        private bool m_ended;

        public override void OnEnter()
        {
            base.OnEnter();
            m_ended = false;
            // Subscribes before calling EndTurn so that an event raised during that call is still
            // caught.
            bubbleShooter.TurnEndEvent += OnTurnEnd;
            bubbleShooter.EndTurn();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_ended)
            {
                Finish();
            }
        }

        public override void OnExit()
        {
            bubbleShooter.TurnEndEvent -= OnTurnEnd;
        }

        private void OnTurnEnd()
        {
            m_ended = true;
        }
    }
}
