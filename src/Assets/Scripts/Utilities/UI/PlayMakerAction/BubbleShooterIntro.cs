/*
 * Runs the shooter's intro and finishes once IntroEvent is raised: the handler only sets a flag,
 * OnUpdate checks that flag, and OnExit detaches the handler.
 */
using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterIntro : BubbleShooterAction
    {
        private bool m_done;

        public override void OnEnter()
        {
            base.OnEnter();
            m_done = false;
            // Subscribes before calling Intro so that an event raised during that call is still
            // caught.
            bubbleShooter.IntroEvent += OnIntro;
            bubbleShooter.Intro();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_done)
            {
                Finish();
            }
        }

        public override void OnExit()
        {
            bubbleShooter.IntroEvent -= OnIntro;
        }

        private void OnIntro()
        {
            m_done = true;
        }
    }
}
