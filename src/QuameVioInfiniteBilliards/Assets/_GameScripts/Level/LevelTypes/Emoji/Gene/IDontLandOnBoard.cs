/*
 * Objects that report through isDone when they have finished.
 */
namespace QuameVio.BubbleShooter
{
    public interface IDontLandOnBoard
    {
        bool isDone { get; }
    }
}
