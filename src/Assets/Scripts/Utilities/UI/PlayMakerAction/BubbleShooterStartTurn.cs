/*
 * Subscribes to TurnStartEvent and calls StartTurn; OnUpdate finishes once the handler has set the
 * flag, and input is enabled only at that point. OnExit detaches the handler.
 */
using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    // Starts a turn unless the game is over, then lets the player aim and shoot.
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterStartTurn : BubbleShooterAction
    {
        private bool m_started;

        public override void OnEnter()
        {
            base.OnEnter();
            m_started = false;
            if (bubbleShooter.isGameOver)
            {
                // Nothing is subscribed here, so m_started stays false and the action does not
                // finish by itself.
                return;
            }
            bubbleShooter.TurnStartEvent += OnTurnStart;
            bubbleShooter.StartTurn();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_started)
            {
                bubbleShooter.inputEnabled = true;
                Finish();
            }
        }

        public override void OnExit()
        {
            // Removing a handler that was never added, as after the early return, has no effect.
            bubbleShooter.TurnStartEvent -= OnTurnStart;
        }

        private void OnTurnStart()
        {
            m_started = true;
        }
    }
}
