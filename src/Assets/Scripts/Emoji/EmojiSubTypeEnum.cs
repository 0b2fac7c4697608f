/*
 * Emoji subtypes with implicit values from 0, so EmojiSlot_1 is 1, EmojiSlot_12 is 12 and
 * CharacterPose_1 is 13.
 */
namespace QuameVio.Emoji
{
    public enum EmojiSubTypeEnum
    {
        None,
        EmojiSlot_1,
        EmojiSlot_2,
        EmojiSlot_3,
        EmojiSlot_4,
        EmojiSlot_5,
        EmojiSlot_6,
        EmojiSlot_7,
        EmojiSlot_8,
        EmojiSlot_9,
        EmojiSlot_10,
        EmojiSlot_11,
        EmojiSlot_12,
        CharacterPose_1,
        CharacterPose_2,
        CharacterPose_3,
        CharacterPose_4,
        CharacterPose_5,
        CharacterPose_6
    }
}
