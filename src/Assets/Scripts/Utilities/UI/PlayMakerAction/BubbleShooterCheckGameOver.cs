using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    // Sends wonEvent when the shooter says the game is won (the win's own states end it); otherwise finishes,
    // after losing the game if the shooter says so (the turn loop then waits for a second chance to refill the queue).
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
                Fsm.Event(wonEvent);
            }
            else if (bubbleShooter.IsGameLost())
            {
                bubbleShooter.Lose();
                Finish();
            }
            else
            {
                Finish();
            }
        }
    }
}
