using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter
{
    // Base of the bubble shooter's FSM actions: the shooter is the component on the FSM's GameObject.
    public class BubbleShooterAction : FsmStateAction
    {
        private BubbleShooter m_bubbleShooter;

        protected BubbleShooter bubbleShooter
        {
            get
            {
                if (m_bubbleShooter == null)
                {
                    m_bubbleShooter = Owner.GetComponent<BubbleShooter>();
                }
                return m_bubbleShooter;
            }
        }
    }
}
