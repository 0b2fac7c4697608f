/*
 * Two callbacks, for entering and for leaving the screen.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleOnOffScreen
    {
        void HandleOnScreenEnter();
        void HandleOnScreenExit();
    }
}
