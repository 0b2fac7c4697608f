using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    // Wins (sending wonEvent) or loses the game when the shooter says so; otherwise finishes.
    // After a loss the FSM stays here, so that a second chance can resume play.
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterCheckGameOver : BubbleShooterAction
    {
        public FsmEvent wonEvent;

        public override void OnEnter()
        {
            base.OnEnter();
            if (bubbleShooter.isGameOver)
            {
                return;
            }
            if (bubbleShooter.IsGameWon())
            {
                bubbleShooter.Win();
                Fsm.Event(wonEvent);
            }
            else if (bubbleShooter.IsGameLost())
            {
                bubbleShooter.Lose();
            }
            else
            {
                Finish();
            }
        }
    }
}
