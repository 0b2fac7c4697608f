/*
 * Holds the named block-state constant Deadly.
 */
namespace QuameVio.BubbleShooter
{
    public static class BlockStates
    {
        public const int Deadly = 3;
    }
}
