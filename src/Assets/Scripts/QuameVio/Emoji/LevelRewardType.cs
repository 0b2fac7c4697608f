/*
 * Kinds of level reward, with None as the zero value.
 */
namespace QuameVio.Emoji
{
    public enum LevelRewardType
    {
        None,
        Booster,
        Background,
        Character,
        PointValue
    }
}
