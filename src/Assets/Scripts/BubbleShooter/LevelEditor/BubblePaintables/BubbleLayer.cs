/*
 * Holds the constant 0 as the default bubble layer value.
 */
namespace QuameVio.BubbleShooter
{
    public static class BubbleLayer
    {
        public const int Default = 0;
    }
}
