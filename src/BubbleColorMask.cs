/*
 * Flags enum with one bit per colour, so a single mask can combine several colours.
 */
using System;

namespace QuameVio.BubbleShooter
{
    [Flags]
    public enum BubbleColorMask
    {
        none = 0,
        blue = 1,
        red = 2,
        green = 4,
        yellow = 8,
        pink = 16,
        purple = 32
    }
}
