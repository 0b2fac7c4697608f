using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    // Ends the game as won: the shooter reports game over once its win sequence has run.
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterWin : BubbleShooterAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            bubbleShooter.Win();
            Finish();
        }
    }
}
