/*
 * None and NONE both equal -1, and Goodies is 0, so COUNT, 11, counts the named locations.
 */
namespace QuameVio.Emoji
{
    public enum EmojiLocationEnum
    {
        None = -1,
        NONE = None,
        Goodies,
        Textopolis,
        Animals,
        Food,
        Technology,
        Music,
        HiFive,
        Gene,
        JailBreak,
        Facebook,
        Tutorial,
        COUNT
    }
}
