/*
 * Contract for objects that are told which bubble was thrown.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleBubbleThrown
    {
        void OnBubbleThrown(IBubble bubble);
    }
}
