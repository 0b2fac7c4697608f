/*
 * An animation that announces its start through StartEvent, passing itself.
 */
namespace QuameVio.BubbleShooter
{
    public interface IOneShotAnimation
    {
        event System.Action<IOneShotAnimation> StartEvent;
    }
}
