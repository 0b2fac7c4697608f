using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter.Actions
{
    // Waits for a shot, its landing (or the end of a bubble that doesn't land), and the pops and drops it causes;
    // a shot fired meanwhile (input stays on, so the HUD stays bound) is the one waited for.
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterWaitForShot : BubbleShooterAction
    {
        private IBubble m_shot;
        private bool m_landed;

        public override void OnEnter()
        {
            base.OnEnter();
            m_shot = null;
            m_landed = false;
            bubbleShooter.bubbleLauncher.BubbleThrownEvent += OnBubbleThrown;
            bubbleShooter.bubbleLauncher.BubbleLandedEvent += OnBubbleLanded;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_shot == null)
            {
                return;
            }
            IDontLandOnBoard nonLander = m_shot as IDontLandOnBoard;
            if (!m_landed && (nonLander == null || !nonLander.isDone))
            {
                return;
            }
            if (!bubbleShooter.areBubblesPopping && !bubbleShooter.areBubblesDropping && !bubbleShooter.isJiggling)
            {
                Finish();
            }
        }

        public override void OnExit()
        {
            bubbleShooter.bubbleLauncher.BubbleThrownEvent -= OnBubbleThrown;
            bubbleShooter.bubbleLauncher.BubbleLandedEvent -= OnBubbleLanded;
        }

        private void OnBubbleThrown(IBubble bubble)
        {
            m_shot = bubble;
            m_landed = false;
        }

        private void OnBubbleLanded(IBubble bubble)
        {
            m_landed = true;
        }
    }
}
