/*
 * Defines an integer ID for each booster and converts between those IDs and two editor-facing
 * enums, one for in-game boosters and one for pre-game boosters, whose numeric values do not all
 * match the IDs. Static dictionaries hold a plain name per ID and an in-memory unlock flag per ID.
 * The flags start false and change only through LockBooster and UnlockBooster. Names come either
 * from the name dictionary or, when localized, from the Localization library by text key. Unlock
 * levels and the rainbow-transfer switch are fixed constants returned by simple lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Emoji
{
    public static class BoosterType
    {
        /// <summary>
        /// Booster IDs are plain ints so they can be stored and switched on directly; HEART has a
        /// name but no editor enum entry, unlock flag or unlock level.
        /// </summary>
        public const int NONE = 0;
        public const int RAINBOW = 1;
        public const int SUPER_AIM = 2;
        public const int SUPER_BLAST = 3;
        public const int OBSTACLE_SWAP = 4;
        public const int SUPER_PELLET = 5;
        public const int RAINBOW_PELLET = 6;
        public const int HEART = 7;
        public const int PLUS_TEN_BUBBLES = 8;

        // these are levels after which planning menu shall unlock respective boosters (consumables)

        public const int UNLOCK_LEVEL_RAINBOW = 8;
        public const int UNLOCK_LEVEL_SUPER_AIM = 12;
        public const int UNLOCK_LEVEL_SUPER_BLAST = 9;
        public const int UNLOCK_LEVEL_OBSTACLE_SWAP = 13;
        public const int UNLOCK_LEVEL_SUPER_PELLET = 10;
        public const int UNLOCK_LEVEL_RAINBOW_PELLET = 18;
        public const int UNLOCK_LEVEL_PLUS_TEN_BUBBLES = 11;

        /// <summary>
        /// A compile-time constant, so ShouldDoRainbowTransfer returns the same value on every
        /// call.
        /// </summary>
        public const bool TRANSFER_RAINBOW_TO_PLUS_TEN = true;

        /* A lot of redundant code due to the way editor exposes enumerations. I would normally contain all data in one enumeration,
         * but the implementation suggests using different enumerations for in-game and pre-game.
        */

        public enum EditorBoosterTypesInGame
        {
            /// <summary>
            /// In-game values 0 to 3 equal the IDs NONE to SUPER_BLAST, but conversion still goes
            /// through the explicit switches below.
            /// </summary>
            None = 0,
            Rainbow = 1,
            SuperAim = 2,
            SuperBlast = 3,
        }

        public enum EditorBoosterTypesPreGame
        {
            /// <summary>
            /// Pre-game values do not match IDs: RainbowPellet is 3 here but RAINBOW_PELLET is 6,
            /// while ID 3 is SUPER_BLAST, so casting between this enum and an ID gives the wrong
            /// booster.
            /// </summary>
            None = 0,
            ObstacleSwap = 1,
            SuperPellet = 2,
            RainbowPellet = 3,
            PlusTenBubbles = 4
        }

        // a convenience so we can connect sprite to Integer without expensive toString()
        private static Dictionary<int, string> m_boosterIDToName = new Dictionary<int, string>() { { NONE, "none" }, { RAINBOW, EditorBoosterTypesInGame.Rainbow.ToString() },
            { SUPER_AIM,EditorBoosterTypesInGame.SuperAim.ToString() }, { SUPER_BLAST,EditorBoosterTypesInGame.SuperBlast.ToString() },
        { OBSTACLE_SWAP,EditorBoosterTypesPreGame.ObstacleSwap.ToString() }, { SUPER_PELLET,EditorBoosterTypesPreGame.SuperPellet.ToString() },
        { RAINBOW_PELLET,EditorBoosterTypesPreGame.RainbowPellet.ToString() }, {HEART, "Heart" },  { PLUS_TEN_BUBBLES, EditorBoosterTypesPreGame.PlusTenBubbles.ToString() } };

        /// <summary>
        /// Unlock state lives only in this static dictionary, so it starts all false each time the
        /// type is initialized and nothing here saves it; HEART has no entry, so it can never read
        /// as unlocked.
        /// </summary>
        private static Dictionary<int  , bool> m_boosterUnlocked = new Dictionary<int , bool>() { { NONE, false}, { RAINBOW, false} ,
            { SUPER_AIM,false}, { SUPER_BLAST,false  }, { OBSTACLE_SWAP,false  }, { SUPER_PELLET,false  }, { RAINBOW_PELLET,false  }, { PLUS_TEN_BUBBLES,false  } };

        public static int  ConvertEditorInGameBoosterTypeToID( string asString )
        {
            
            // Parsing is left to Extensions.ToEnum; its result is then mapped by the enum
            // overload.
            EditorBoosterTypesInGame boostertype =  Extensions.ToEnum<EditorBoosterTypesInGame>( asString );
            return ConvertEditorInGameBoosterTypeToID(boostertype);
        }

        public static int ConvertEditorInGameBoosterTypeToID(BoosterType.EditorBoosterTypesInGame inGameType)
        {
            // Each enum member maps to its own ID; a value outside the enum, such as a cast 7,
            // falls through to NONE.
            switch (inGameType)
            {
                case EditorBoosterTypesInGame.None:
                    return NONE;
                case EditorBoosterTypesInGame.Rainbow:
                    return RAINBOW;
                case EditorBoosterTypesInGame.SuperAim:
                    return SUPER_AIM;
                case EditorBoosterTypesInGame.SuperBlast:
                    return SUPER_BLAST;
            }
            return NONE;
        }

        public static int ConvertEditorPreGameBoosterTypeToID(string asString)
        {
            EditorBoosterTypesPreGame boostertype = Extensions.ToEnum<EditorBoosterTypesPreGame>(asString);
            return ConvertEditorPreGameBoosterTypeToID(boostertype);
        }

        public static int ConvertEditorPreGameBoosterTypeToID(BoosterType.EditorBoosterTypesPreGame inGameType)
        {
            // Example: SuperPellet (2) returns SUPER_PELLET (5), and a cast value such as 9
            // returns NONE.
            switch (inGameType)
            {
                case EditorBoosterTypesPreGame.None:
                    return NONE;
                case EditorBoosterTypesPreGame.ObstacleSwap:
                    return OBSTACLE_SWAP;
                case EditorBoosterTypesPreGame.SuperPellet:
                    return SUPER_PELLET;
                case EditorBoosterTypesPreGame.RainbowPellet:
                    return RAINBOW_PELLET;
                case EditorBoosterTypesPreGame.PlusTenBubbles:
                    return PLUS_TEN_BUBBLES;
            }
            return NONE;
        }

        public static BoosterType.EditorBoosterTypesInGame ConvertIDToEditorInGameBoosterType(int idNum)
        {
            // IDs that are not in-game boosters, e.g. OBSTACLE_SWAP (4) or HEART (7), fall through
            // to None, so None also answers for every pre-game ID.
            switch (idNum)
            {
                case NONE:
                    return EditorBoosterTypesInGame.None;
                case RAINBOW:
                    return EditorBoosterTypesInGame.Rainbow;
                case SUPER_AIM:
                    return EditorBoosterTypesInGame.SuperAim;
                case SUPER_BLAST:
                    return EditorBoosterTypesInGame.SuperBlast;
            }
            return EditorBoosterTypesInGame.None;
        }

        public static BoosterType.EditorBoosterTypesPreGame ConvertIDToEditorPreGameBoosterType(int idNum)
        {
            // Mirror of the in-game mapping; in-game IDs such as RAINBOW (1), and HEART, come back
            // as None.
            switch (idNum)
            {
                case NONE:
                    return EditorBoosterTypesPreGame.None;
                case OBSTACLE_SWAP:
                    return EditorBoosterTypesPreGame.ObstacleSwap;
                case SUPER_PELLET:
                    return EditorBoosterTypesPreGame.SuperPellet;
                case RAINBOW_PELLET:
                    return EditorBoosterTypesPreGame.RainbowPellet;
                case PLUS_TEN_BUBBLES:
                    return EditorBoosterTypesPreGame.PlusTenBubbles;
            }
            return EditorBoosterTypesPreGame.None;
        }
        
        public static string GetNameOfBooster(int  boosterID, bool localized = false )
        {
            // The localized path skips the dictionary, so unknown IDs give "Unknown" there and
            // NONE also gives "Unknown" rather than "none".
            if( localized )
            {
                return GetLocalizedBoosterName( boosterID );
            }

            // Plain names are the editor enum member names, e.g. SUPER_PELLET gives "SuperPellet";
            // IDs missing from the dictionary return "UnknownBooster".
            if (m_boosterIDToName.ContainsKey( boosterID ) )
            {
                return m_boosterIDToName[boosterID];
            }
            return "UnknownBooster";
        }

        public static void LockBooster( int boosterID ) 
        {
            // IDs with no unlock entry, including HEART and any unknown number, are ignored rather
            // than added.
            if( m_boosterUnlocked.ContainsKey( boosterID ) ) 
            {
                m_boosterUnlocked[ boosterID ] = false;
            }
        }

        public static void UnlockBooster( int boosterID ) 
        {
            if (m_boosterUnlocked.ContainsKey(boosterID))
            {
                m_boosterUnlocked[boosterID] = true;
            }
        }

        public static bool isBoosterUnlocked( int boosterID ) 
        {
            // Unknown IDs read as locked.
            if (m_boosterUnlocked.ContainsKey(boosterID))
            {
                return m_boosterUnlocked[boosterID];
            }
            return false;
        }

        public static List< int > GetAllBoosterIDsAsList() 
        {
            // Collects every named ID except NONE, HEART included, without looking at unlock
            // state.
            List< int > unlockedBoosterIDs = new List<int>();
            foreach ( int boosterID in m_boosterIDToName.Keys  )
            {
                if( boosterID != NONE) 
                {
                    unlockedBoosterIDs.Add( boosterID );
                }
            }
            return unlockedBoosterIDs;
        }

        // use Localization library
        public static string GetLocalizedBoosterName( int boosterID )
        {
            // Each booster maps to a fixed localization key; the pre-game keys are not in ID
            // order, e.g. OBSTACLE_SWAP uses the C title and RAINBOW_PELLET the A title.
            switch (boosterID )
            {
                case RAINBOW:
                    return Localization.GetText("Level_BoosterTitleA");
                case SUPER_AIM:
                    return Localization.GetText("Level_BoosterTitleB");
                case SUPER_BLAST:
                    return Localization.GetText("Level_BoosterTitleC");
                case OBSTACLE_SWAP:
                    return Localization.GetText("PreGame_BoosterTitleC");
                case SUPER_PELLET:
                    return Localization.GetText("PreGame_BoosterTitleB");
                case RAINBOW_PELLET:
                    return Localization.GetText("PreGame_BoosterTitleA");
                case HEART:
                    return Localization.GetText("BoosterName_Heart");
                case PLUS_TEN_BUBBLES:
                    return Localization.GetText("PreGame_BoosterTitleD");
                default:
                    return "Unknown";
            }

        }

        public static int GetLevelUnlocked( int boosterId ) 
        {
            // Unlock levels do not follow ID order: SUPER_BLAST unlocks at 9 before SUPER_AIM at
            // 12. NONE, HEART and unknown IDs log an error and return 0.
            switch (boosterId )
            {
                case RAINBOW:
                    return UNLOCK_LEVEL_RAINBOW;
                case SUPER_AIM:
                    return UNLOCK_LEVEL_SUPER_AIM;
                case SUPER_BLAST:
                    return UNLOCK_LEVEL_SUPER_BLAST;
                case OBSTACLE_SWAP:
                    return UNLOCK_LEVEL_OBSTACLE_SWAP;
                case SUPER_PELLET:
                    return UNLOCK_LEVEL_SUPER_PELLET;
                case RAINBOW_PELLET:
                    return UNLOCK_LEVEL_RAINBOW_PELLET;
                case PLUS_TEN_BUBBLES:
                    return UNLOCK_LEVEL_PLUS_TEN_BUBBLES;
                default:
                    Debug.LogError( "BoosterType::GetLevelUnlocked() - Booster type not found.");
                    break;
            }
            return 0;
        }

        // always true for now, set to false to disable the rainbow to +10 transfer
        public static bool ShouldDoRainbowTransfer
        {
            get 
            {
                return TRANSFER_RAINBOW_TO_PLUS_TEN;
            }
        }


    }
}
