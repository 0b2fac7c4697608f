/*
 * Maps between emoji locations and characters and supplies display names. Three locations (HiFive,
 * Gene and JailBreak) pair one-to-one with character values, while the five emoji-set locations
 * have an ordered list used for indexing. Any value without a case logs an error and returns a
 * None-style value.
 */
using UnityEngine;


namespace QuameVio.Emoji
{
    public static class EmojiLocationEnumHelpers
    {
        /// <summary>
        /// Ordered list of the emoji-set locations only; character locations such as HiFive are
        /// absent, so they have no index here. It is a mutable static field, so changing it changes
        /// every lookup.
        /// </summary>
        public static EmojiLocationEnum[] GetLocationUnlockOrder = new EmojiLocationEnum[]
        {
            EmojiLocationEnum.Textopolis,
            EmojiLocationEnum.Animals,
            EmojiLocationEnum.Food,
            EmojiLocationEnum.Technology,
            EmojiLocationEnum.Music
        };

        /// <summary>
        /// Inverse of CharacterToLocation for the three character locations.
        /// </summary>
        public static CharacterEnum LocationToCharacterEnum(EmojiLocationEnum curLocation)
        {
            switch(curLocation)
            {
                case EmojiLocationEnum.HiFive :
                    return CharacterEnum.HIFIVE;


                case EmojiLocationEnum.Gene :
                    return CharacterEnum.GENE;


                case EmojiLocationEnum.JailBreak :
                    return CharacterEnum.JAILBREAK;
            }
 
            Debug.LogError("Cannot convert location to character enum - " + curLocation);
            return CharacterEnum.NONE;
        }

        public static EmojiLocationEnum CharacterToLocation(CharacterEnum curCharacter)
        {
            switch (curCharacter)
            {
                case CharacterEnum.HIFIVE:
                    return EmojiLocationEnum.HiFive;
    
                
                case CharacterEnum.GENE:
                    return EmojiLocationEnum.Gene;

                
                case CharacterEnum.JAILBREAK:
                    return EmojiLocationEnum.JailBreak;
            }
            
            Debug.LogError("Cannot convert character to location enum - " + curCharacter);
            return EmojiLocationEnum.None;
        }

        /// <summary>
        /// Returns fixed English strings rather than looking anything up; Goodies and None fall
        /// through to the error and return "None".
        /// </summary>
        public static string GetLocalizedNameOfLocation(EmojiLocationEnum curLocation)
        {
            switch(curLocation)
            {
                case EmojiLocationEnum.HiFive:
                    return "Hi-5";

                case EmojiLocationEnum.Gene:
                    return "Gene";

                case EmojiLocationEnum.JailBreak:
                    return "Jailbreak";

                case EmojiLocationEnum.Textopolis:
                    return "Textopolis";
                case EmojiLocationEnum.Animals:
                    return "Animals";
                case EmojiLocationEnum.Food:
                    return"Food";
                case EmojiLocationEnum.Technology:
                    return "Technology";
                case EmojiLocationEnum.Music:
                    return "Music";
            }

            Debug.LogError("Cannot get localized name of location - " + curLocation);
            return "None";
        }

        /// <summary>
        /// Linear search that keeps the last match and returns -1 when absent; e.g. Food gives 2
        /// and HiFive gives -1.
        /// </summary>
        public static int GetIndexOfLocationEmojiSetsOnly(EmojiLocationEnum curLocation)
        {
            int index = -1;
            for(int i = 0; i < GetLocationUnlockOrder.Length; i++)
            {
                if(GetLocationUnlockOrder[i] == curLocation)
                {
                    index = i;
                }
            }

            return index;
        }
    }
}
