/*
 * Randomization options: once or each.
 */
namespace QuameVio.BubbleShooter
{
    public enum RandomMethod
    {
        once,
        each
    }
}
