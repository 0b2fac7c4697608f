/*
 * A controller a screen can start and stop with two calls.
 */
namespace QuameVio.Emoji
{
    public interface IScreenController
    {
        void StartController();
        void StopController();
    }
}
