/*
 * Three modes named undefined, notOnce and each; undefined is zero, so it is the default.
 */
namespace QuameVio.BubbleShooter
{
    public enum RandomComplementMethod
    {
        undefined,
        notOnce,
        each
    }
}
