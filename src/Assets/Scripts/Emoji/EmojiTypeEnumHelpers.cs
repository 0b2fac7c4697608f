namespace QuameVio.Emoji
{
    /// <summary>
    /// Helper methods for types Enums (with all the welcome requested  extensions).
    /// </summary>
    public static class EmojiTypeEnumHelpers
    {
        /// <summary>
        /// Gets a value indicating whether this instance is common emoji.
        /// </summary>
        /// <param name="thisType">This type.</param>
        /// <returns><c>true</c> if this instance is common emoji; otherwise, <c>false</c>.</returns>
        public static bool IsCommonEmojiType(EmojiTypeEnum thisType)
        {
            // None counts as common. Types listed in neither method are neither common nor rare.
            switch (thisType)
            {
                case EmojiTypeEnum.None:
                case EmojiTypeEnum.Common:
                case EmojiTypeEnum.CharacterCommon:
                case EmojiTypeEnum.Small_Gold:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is rare emoji.
        /// </summary>
        /// <param name="thisType">This type.</param>
        /// <returns><c>true</c> if this instance is rare emoji; otherwise, <c>false</c>.</returns>
        public static bool IsRareEmojiType(EmojiTypeEnum thisType)
        {
            // Small_Gem counts as rare while Small_Gold counts as common.
            switch (thisType)
            {
                case EmojiTypeEnum.Rare:
                case EmojiTypeEnum.CharacterRare:
                case EmojiTypeEnum.Large_Gold:
                case EmojiTypeEnum.Small_Gem:
                case EmojiTypeEnum.Heart:
                    return true;
                default:
                    return false;
            }
        }

    }

}
