/*
 * Declares two parameterless operations, Randomize and Normalize, for implementers to provide.
 */
namespace QuameVio.BubbleShooter
{
    public interface IRandomizable
    {
        void Randomize();
        void Normalize();
    }
}
