/*
 * Converts between two families of sub-type enum values and zero-based slot indices: six character
 * poses and twelve emoji slots. EnumToIndex maps a pose and a slot with the same number to the
 * same index. IndexToEnum needs isCharacter to pick the family for indices 0 to 5, while 6 to 11
 * exist only as emoji slots. The counts come from array literals, so the lists and both switches
 * have to change together.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Enum helper class that is used to compile all off the Emoji Sub types and convert them to various other formats
    /// </summary>
    public static class EmojiSubTypeEnumHelper
    {
        /// <summary>
        /// Gets the number of character poses.
        /// </summary>
        /// <returns></returns>
        public static int GetNumberOfCharacterPoses ()
        {
            // The pose count is the length of this list, not of the enum, so a new pose belongs
            // here and in both switches below.
            EmojiSubTypeEnum[] enums = {
                EmojiSubTypeEnum.CharacterPose_1,
                EmojiSubTypeEnum.CharacterPose_2,
                EmojiSubTypeEnum.CharacterPose_3,
                EmojiSubTypeEnum.CharacterPose_4,
                EmojiSubTypeEnum.CharacterPose_5,
                EmojiSubTypeEnum.CharacterPose_6
			};
            return enums.Length;
        }

        /// <summary>
        /// Gets the number of emoji slots.
        /// </summary>
        /// <returns></returns>
        public static int GetNumberOfEmojSlots ()
        {
            // Twelve slots; indices 6 to 11 exist only for slots.
            EmojiSubTypeEnum[] enums = {
                EmojiSubTypeEnum.EmojiSlot_1,
                EmojiSubTypeEnum.EmojiSlot_2,
                EmojiSubTypeEnum.EmojiSlot_3,
                EmojiSubTypeEnum.EmojiSlot_4,
                EmojiSubTypeEnum.EmojiSlot_5,
                EmojiSubTypeEnum.EmojiSlot_6,
                EmojiSubTypeEnum.EmojiSlot_7,
                EmojiSubTypeEnum.EmojiSlot_8,
                EmojiSubTypeEnum.EmojiSlot_9,
                EmojiSubTypeEnum.EmojiSlot_10,
                EmojiSubTypeEnum.EmojiSlot_11,
                EmojiSubTypeEnum.EmojiSlot_12
			};
            return enums.Length;
        }

        /// <summary>
        /// Converts Emoji Sub type Enum to an index form
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int EnumToIndex ( EmojiSubTypeEnum index )
        {
            // Poses and slots share indices 0 to 5, for example CharacterPose_3 and EmojiSlot_3
            // both give 2. Any other value, None included, logs an error and returns -1, which is
            // not a valid index.
            switch ( index )
            {
                case EmojiSubTypeEnum.CharacterPose_1:
                case  EmojiSubTypeEnum.EmojiSlot_1:
                    return 0;

                case EmojiSubTypeEnum.CharacterPose_2:
                case EmojiSubTypeEnum.EmojiSlot_2:
                    return 1;

                case EmojiSubTypeEnum.CharacterPose_3:
                case EmojiSubTypeEnum.EmojiSlot_3:
                    return 2;

                case EmojiSubTypeEnum.CharacterPose_4:
                case EmojiSubTypeEnum.EmojiSlot_4:
                    return 3;

                case EmojiSubTypeEnum.CharacterPose_5:
                case EmojiSubTypeEnum.EmojiSlot_5:
                    return 4;

                case EmojiSubTypeEnum.CharacterPose_6:
                case EmojiSubTypeEnum.EmojiSlot_6:
                    return 5;

                case EmojiSubTypeEnum.EmojiSlot_7:
                    return 6;

                case EmojiSubTypeEnum.EmojiSlot_8:
                    return 7;

                case EmojiSubTypeEnum.EmojiSlot_9:
                    return 8;

                case EmojiSubTypeEnum.EmojiSlot_10:
                    return 9;

                case EmojiSubTypeEnum.EmojiSlot_11:
                    return 10;

                case EmojiSubTypeEnum.EmojiSlot_12:
                    return 11;

                default:
                    Debug.LogError ("Enum value was not found: " + index);
                    return -1;
            }
        }

        /// <summary>
        /// Converts an index to its Emoji Sub Type Enum form
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static EmojiSubTypeEnum IndexToEnum ( int index, bool isCharacter )
        {
            // isCharacter only matters for 0 to 5, so IndexToEnum(7, true) still gives
            // EmojiSlot_8. Out-of-range input, including -1 from EnumToIndex, logs and returns
            // None. IndexToEnum(EnumToIndex(x), x is a pose) gives x back.
            switch ( index )
            {
                case 0:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_1 : EmojiSubTypeEnum.EmojiSlot_1;

                case 1:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_2 : EmojiSubTypeEnum.EmojiSlot_2;

                case 2:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_3 : EmojiSubTypeEnum.EmojiSlot_3;

                case 3:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_4 : EmojiSubTypeEnum.EmojiSlot_4;

                case 4:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_5 : EmojiSubTypeEnum.EmojiSlot_5;

                case 5:
                    return isCharacter ? EmojiSubTypeEnum.CharacterPose_6 : EmojiSubTypeEnum.EmojiSlot_6;

                case 6:
                    return EmojiSubTypeEnum.EmojiSlot_7;

                case 7:
                    return EmojiSubTypeEnum.EmojiSlot_8;

                case 8:
                    return EmojiSubTypeEnum.EmojiSlot_9;

                case 9:
                    return EmojiSubTypeEnum.EmojiSlot_10;

                case 10:
                    return EmojiSubTypeEnum.EmojiSlot_11;

                case 11:
                    return EmojiSubTypeEnum.EmojiSlot_12;

                default:
                    Debug.LogError ("Index value was not found: " + index);
                    return EmojiSubTypeEnum.None;
            }
        }
        
    }
}
