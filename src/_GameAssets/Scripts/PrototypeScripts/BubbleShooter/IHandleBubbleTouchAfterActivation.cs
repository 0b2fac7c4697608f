/*
 * Callback for a bubble touching the implementer after it was activated.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleBubbleTouchAfterActivation
    {
        void OnBubbleTouchAfterActivation(IBubble bubble);
    }
}
