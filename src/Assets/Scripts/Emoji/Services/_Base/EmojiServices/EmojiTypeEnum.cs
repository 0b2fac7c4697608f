/*
 * Emoji kinds, rarities and reward types, valued from 0 in the order listed.
 */
namespace QuameVio.Emoji
{
    public enum EmojiTypeEnum
    {
        None,
        Common,
        Rare,
        CharacterCommon,
        CharacterRare,
        Small_Gold,
        Large_Gold,
        Small_Gem,
        Heart
    }
}
