/*
 * Five booster kinds, numbered 0 to 4 in listed order.
 */
namespace QuameVio.Emoji
{
    public enum Booster
    {
        ExtraTime,
        SuperFill,
        BonusScore,
        DoubleBoxes,
        RainbowQueue
    }
}
