/*
 * Named integer constants for the bubble types unsupported and normal.
 */
namespace QuameVio.BubbleShooter
{
    public static class BubbleType
    {
        public const int unsupported = 0;
        public const int normal = 1;
    }
}
