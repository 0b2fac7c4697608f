/*
 * Named group of mission definitions, called CONTROL by default. GetMissionInfo scans in list
 * order for an exact ID match, so among duplicate IDs the first wins, and it logs a warning and
 * returns null when the list is empty or nothing matches. Sort reorders the list in place with two
 * bubble-sort passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Emoji
{
	[Serializable]
	public class MissionCohort
	{
        public bool drawer = false;
        public string name = "CONTROL";
        public List<MissionData> missions = new List<MissionData>();

        public MissionCohort()
        {
        }

        public MissionData GetMissionInfo(string papaMissionId)
        {
            if (missions == null || missions.Count <= 0)
            {
                Debug.LogWarning("MissionDatabase doesn't seem to have any MissionInfos.");
                return null;
            }

            for (int i = 0; i < missions.Count; i++)
            {
                if (missions[i].ID == papaMissionId)
                {
                    return missions[i];
                }
            }

            Debug.LogWarning("Cannot find MissionInfo for " + papaMissionId);
            return null;
        }

        public void Sort()
        {
            bool loopAgain = true;

            while(loopAgain == true)
            {
                loopAgain = false;

                // Full passes repeat until one makes no swap; this pass orders by ID descending
                // using the culture-sensitive string.Compare.
                for (int i = 1; i < missions.Count; i++)
                {
                    if (string.Compare(missions[i].ID, missions[i - 1].ID) > 0)
                    {
                        MissionData temp = missions[i - 1];
                        missions[i - 1] = missions[i];
                        missions[i] = temp;

                        loopAgain = true;
                    }
                }
            }

            loopAgain = true;

            while (loopAgain == true)
            {
                loopAgain = false;

                for (int i = 1; i < missions.Count; i++)
                {

                    // Swaps happen only on a strictly higher level, so missions with equal levels
                    // keep the descending-ID order from the first pass. Example: the ID pass gives
                    // c(1), b(5), a(5), and this pass turns it into b, a, c.
                    if (missions[i].requiredLevel > missions[i - 1].requiredLevel)
                    {
                        MissionData temp = missions[i - 1];
                        missions[i - 1] = missions[i];
                        missions[i] = temp;

                        loopAgain = true;
                    }
                }
            }
        }
    }
}
