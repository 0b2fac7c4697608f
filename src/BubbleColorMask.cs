using System;

namespace QuameVio.BubbleShooter
{
    [Flags]
    public enum BubbleColorMask
    {
        none = 0,
        None = none,
        NONE = none,
        empty = none,
        NoColor = none,
        Undefined = none,
        blue = 1,
        red = 2,
        green = 4,
        yellow = 8,
        pink = 16,
        purple = 32
    }
}
