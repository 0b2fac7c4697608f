/*
 * PlayMaker action that shows the intro popup on entering its state, then finishes at once so the
 * FSM moves on.
 */
using HutongGames.PlayMaker;

namespace QuameVio.PacPop
{
    [ActionCategory("Pac Bubble Shooter")]
    public class PacBubbleShooterShowIntroPopup : PacBubbleShooterAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            pacBubbleShooter.ShowIntroPopup();
            Finish();
        }
    }
}
