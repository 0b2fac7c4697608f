/*
 * A score popup: set score, call Play, and AnimationEndEvent reports the end.
 */
namespace QuameVio.BubbleShooter
{
    public interface IScoreTextEffect
    {
        event System.Action<IScoreTextEffect> AnimationEndEvent;
        int score { get; set; }
        void Play();
    }
}
