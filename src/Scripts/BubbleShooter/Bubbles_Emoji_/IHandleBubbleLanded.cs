/*
 * Callback for objects told when a bubble lands.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleBubbleLanded
    {
        void OnBubbleLanded(IBubble bubble);
    }
}
