/*
 * ScriptableObject that stores mission definitions in numbered cohorts. Both lookups warn and
 * return null when there are no cohorts or the cohort number is past the end of the list. The
 * whole object round-trips through JsonUtility with StringEncryption applied to the JSON text, and
 * CalculateMissionRequirements turns a mission's growth curve into the required amount for a
 * player level.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.Emoji
{
    public class MissionDatabase : ScriptableObject
    {
        public float weightModifier = 1.0f;
        public List<MissionCohort> cohorts = new List<MissionCohort>();

        public MissionDatabase()
        {

        }

        public List<MissionData> missions(int currentCohort)
        {
            if (cohorts == null || cohorts.Count <= 0)
            {
                Debug.LogWarning("MissionDatabase doesn't seem to have any Cohorts.");
                return null;
            }
            if (cohorts.Count <= currentCohort)
            {
                Debug.LogWarning("MissionDatabase doesn't seem to contain Cohort " + currentCohort + ".");
                return null;
            }

            return cohorts[currentCohort].missions;
        }

        public MissionData GetMissionInfo(string papaMissionId, int currentCohort)
        {
            if (cohorts == null || cohorts.Count <= 0)
            {
                Debug.LogWarning("MissionDatabase doesn't seem to have any Cohorts.");
                return null;
            }
            if (cohorts.Count <= currentCohort)
            {
                Debug.LogWarning("MissionDatabase doesn't seem to contain Cohort " + currentCohort + ".");
                return null;
            }

            // A mission in cohort 0 wins over one with the same ID in the requested cohort; when
            // cohort 0 lacks it, that cohort logs its own warning before the fallback search.
            MissionData md = cohorts[0].GetMissionInfo(papaMissionId);

            if(md == null)
            {
                md = cohorts[currentCohort].GetMissionInfo(papaMissionId);
            }

            if(md != null)
            {
                return md;
            }

            Debug.LogWarning("Cannot find MissionInfo for " + papaMissionId);
            return null;
        }
        
        public void SaveToJson(string filename)
        {
            string json = JsonUtility.ToJson(this);
            json = StringEncryption.Encrypt(json);
            // The extension is appended here but not in LoadFromJson, so loading a saved file
            // needs the full name including .json.
            File.WriteAllText(filename + ".json", json);
        }

        public void LoadFromJson(string filename)
        {
            string json = System.IO.File.ReadAllText(filename);
            json = StringEncryption.Decrypt(json);
            JsonUtility.FromJsonOverwrite(json, this);
        }

        public int CalculateMissionRequirements(MissionData mission, int playerlevel)
        {
            // Returns the amount of the curve point with the highest level from 1 to playerlevel,
            // or 1 when none applies. With points (1,5), (5,10), (10,20) and playerlevel 7 the
            // result is 10; points at level 0 or below never match, and among duplicate levels the
            // earlier point wins.
            int total = 1;

            int i = 1;

            int highestLevel = 0;

            for (; i <= playerlevel; i++)
            {
                for (int n = 0; n < mission.curve.Count; n++)
                {
                    if (mission.curve[n].level == i)
                    {
                        if (mission.curve[n].level > highestLevel)
                        {
                            highestLevel = mission.curve[n].level;
                            total = mission.curve[n].amount;
                        }
                    }
                }
            }

            return total;
        }

        [ContextMenu("Test JSON Load")]
        public void TestLoadFromJson()
        {
            LoadFromJson("PapaQuestDatabase.json");
        }
    }
}
