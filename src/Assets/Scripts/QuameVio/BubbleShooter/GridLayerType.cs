/*
 * Two grid layers, MAIN and OVERLAY, with explicit values 0 and 3.
 */
namespace QuameVio.BubbleShooter
{
    public enum GridLayerType
    {
        MAIN = 0,
        OVERLAY = 3
    }
}
