/*
 * Kinds of item, with None as the zero value.
 */
namespace QuameVio.Emoji
{
    public enum ItemType
    {
        None,
        Coins,
        Gems,
        Hearts,
        HeartSlots,
        Boosters
    }
}
