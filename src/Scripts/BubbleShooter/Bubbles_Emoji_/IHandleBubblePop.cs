/*
 * Two callbacks: when a bubble pops, and when its pop has ended.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleBubblePop
    {
        void OnBubblePopped(IBubble bubble);
        void OnBubblePopEnded(IBubble bubble);
    }
}
