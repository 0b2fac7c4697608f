/*
 * Callback through which a bubble is handed the touching bubble before activation.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleBubbleTouchBeforeActivation
    {
        void OnBubbleTouchBeforeActivation(IBubble bubble);
    }
}
