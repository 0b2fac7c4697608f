/*
 * Fifteen numbered random choices, r1 to r15.
 */
namespace QuameVio.BubbleShooter
{
    public enum RandomType
    {
        r1, r2, r3, r4, r5, r6, r7, r8, r9, r10, r11, r12, r13, r14, r15
    }
}
