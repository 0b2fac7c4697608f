/*
 * Maps each championship ghost type to the bubble type number used for it and back, and gives how
 * many bubbles each ghost takes. The forward table is fixed; the reverse table is built from it
 * the first time GetGhostType runs and then reused. Every lookup falls back to pinky: an unknown
 * bubble number gives pinky, and an unmapped ghost gives pinky's bubble type.
 */
using UnityEngine;
using System.Collections.Generic;

using QuameVio.Emoji;

namespace QuameVio.Emoji
{
    public static class ChampionshipGhostHelpers
    {

        private const int CHAMP_GHOST_PINKY_BUBBLE_TYPE = 59;
        private const int CHAMP_GHOST_BLINKY_BUBBLE_TYPE = 61;
        private const int CHAMP_GHOST_INKY_BUBBLE_TYPE = 62;
        private const int CHAMP_GHOST_CLYDE_BUBBLE_TYPE = 63;


        /// <summary>
        /// All four ghosts take 3, so GetBubbleStole returns 3 for every type, including values
        /// outside the enum via the pinky default.
        /// </summary>
        private const int BUBBLE_STOLE_PINKY = 3;
        private const int BUBBLE_STOLE_INKY = 3;
        private const int BUBBLE_STOLE_BLINKY = 3;
        private const int BUBBLE_STOLE_CLYDE = 3;

        private static Dictionary<ChampionshipGhostTypes, int> m_ghostEnumIndexMapping = new Dictionary<ChampionshipGhostTypes, int>()
    {
            { ChampionshipGhostTypes.pinky, CHAMP_GHOST_PINKY_BUBBLE_TYPE},
            { ChampionshipGhostTypes.blinky, CHAMP_GHOST_BLINKY_BUBBLE_TYPE},
            { ChampionshipGhostTypes.inky, CHAMP_GHOST_INKY_BUBBLE_TYPE},
            { ChampionshipGhostTypes.clyde, CHAMP_GHOST_CLYDE_BUBBLE_TYPE},
    };

        /// <summary>
        /// Empty until the first GetGhostType call fills it by inverting the forward table; the
        /// bubble numbers there are distinct, so Add meets no duplicate key.
        /// </summary>
        private static Dictionary<int, ChampionshipGhostTypes> m_ghostIndexEnumMapping = new Dictionary<int, ChampionshipGhostTypes>();

        public static ChampionshipGhostTypes GetGhostType(int idNum)
        {
            ChampionshipGhostTypes thisType = ChampionshipGhostTypes.pinky;

            if (m_ghostIndexEnumMapping.Count <= 0)
            {
                foreach (KeyValuePair<ChampionshipGhostTypes, int> pair in m_ghostEnumIndexMapping)
                {
                    m_ghostIndexEnumMapping.Add(pair.Value, pair.Key);
                }
            }

            // Example: 61 gives blinky, while 60 is not mapped and gives the pinky default.
            if (m_ghostIndexEnumMapping.ContainsKey(idNum))
            {
                thisType = m_ghostIndexEnumMapping[idNum];
            }

            return thisType;
        }

        public static int GetGhostIDNum(ChampionshipGhostTypes thisEnum)
        {
            // Pinky's 59 is the fallback for an enum value missing from the table.
            int idNum = CHAMP_GHOST_PINKY_BUBBLE_TYPE;
            if (m_ghostEnumIndexMapping.ContainsKey(thisEnum))
            {
                idNum = m_ghostEnumIndexMapping[thisEnum];
            }
            return idNum;
        }

        public static int GetBubbleStole(ChampionshipGhostTypes thisType)
        {
            int amountStolen = BUBBLE_STOLE_PINKY;
            switch (thisType)
            {
                case ChampionshipGhostTypes.pinky:
                    amountStolen = BUBBLE_STOLE_PINKY;
                    break;
                case ChampionshipGhostTypes.inky:
                    amountStolen = BUBBLE_STOLE_INKY;
                    break;
                case ChampionshipGhostTypes.blinky:
                    amountStolen = BUBBLE_STOLE_BLINKY;
                    break;
                case ChampionshipGhostTypes.clyde:
                    amountStolen = BUBBLE_STOLE_CLYDE;
                    break;
            }
            return amountStolen;
        }
    }


}
