/*
 * Chooses, stores and advances the player's missions. RerollQuest builds a pool from the current
 * cohort and cohort 0, keeps only missions at or below the capped player level that are not
 * already active, and draws one through WeightedRaffle. The chosen missions are kept in
 * SaveService.Instance.playerData.currentMissions. A run should call PullDownMissions first to
 * copy them into the local list. The gameplay hooks then replace each entry with the value its
 * handler returns. FinalizeMissions writes the entries back by mission ID and empties the local
 * list.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class MissionService : MonoBehaviour
    {
        /// <summary>
        /// The first instance to run Awake becomes the shared instance. Later instances never
        /// replace it.
        /// </summary>
        static MissionService m_instance;
        [SerializeField]
        MissionDatabase m_MissionDatabase;
        [SerializeField]
        PlayerLevelDatabase m_PlayerLevelDatabase;
        /// <summary>
        /// When true, LoadJSON returns at once and the database assigned in the inspector is kept.
        /// </summary>
        [SerializeField]
        bool m_lockToLocal;
        const string JSON_FILENAME = "MissionDatabase.json";

        /// <summary>
        /// This is an index into the database's cohort list, not a name. Its default is 1.
        /// </summary>
        int m_currentCohort = 1;
        /// <summary>
        /// This is the in-run copy of the saved missions. Only PullDownMissions fills it and
        /// FinalizeMissions empties it, so gameplay hooks called outside that window affect
        /// nothing.
        /// </summary>
        List<ActiveMission> currentMissions = new List<ActiveMission>();

        public static MissionService instance { get { return m_instance; } }

        /// <summary>
        /// Looks the mission up in the current cohort. The overload below takes the cohort saved
        /// with a mission instead.
        /// </summary>
        internal MissionData GetMissionData(string MissionId)
        {
            return m_MissionDatabase.GetMissionInfo(MissionId, currentCohort);
        }
        internal MissionData GetMissionData(string MissionId, int cohort)
        {
            return m_MissionDatabase.GetMissionInfo(MissionId, cohort);
        }


        public int currentCohort { get { return m_currentCohort; } }

        /// <summary>
        /// Read from ArBTestingService on every access, so the cap can change between calls. It is
        /// not the levelCap field of the level database.
        /// </summary>
        public static int playerLevelCap { get { return ArBTestingService.GetInt(ArBTestingService.DataPoint.LevelCap); } }

        public void Awake()
        {
            if (m_instance == null)
            {
                m_instance = this;
            }
        }

        public void Start()
        {
            ServerService.IDownloadManager manager = ServerService.DownloadManager.Instance;
            string localPath = manager.GetLocalPath(JSON_FILENAME);
            // If the download manager gives no path, the database assigned in the inspector stays
            // in use.
            if (!string.IsNullOrEmpty(localPath))
            {
                LoadJSON(manager.GetLocalPath(JSON_FILENAME));
                LoadJSON(localPath);
            }
        }

        /// <summary>
        /// Sets the current mission cohort.
        /// </summary>
        /// <param name="group">Group.</param>
        public void SetCohort(string group)
        {
            int cohortsCount = m_MissionDatabase.cohorts.Count;
            int cohortIndex;

            // Cohorts are matched by name and the stored value is the list position. For example,
            // if the cohorts are named CONTROL, A and B, then "A" sets cohort 1.
            for(cohortIndex = 0; cohortIndex < cohortsCount; cohortIndex++)
            {
                if (m_MissionDatabase.cohorts[cohortIndex].name == group)
                {
                    m_currentCohort = cohortIndex;
                    return;
                }
            }

            LogIt.Error(this, "Mission Cohort " + group + " was not found in the list.");
            // An unknown name logs an error and falls back to cohort 1.
            m_currentCohort = 1;
        }

        private void LoadJSON(string localPath)
        {
            // ignore if we are locked to local
            if (m_lockToLocal == true)
            {
                return;
            }

            // Check to make sure file exists
            if (File.Exists(localPath))
            {
                // try to load the file
                try 
                {
                    // The new database is only assigned after LoadFromJson returns. A file that
                    // fails to read or parse leaves the previous database in place and only logs
                    // the exception message.
                    MissionDatabase loadedDatabase = ScriptableObject.CreateInstance<MissionDatabase>();
                    loadedDatabase.LoadFromJson(localPath);
                    m_MissionDatabase = loadedDatabase;
                }
                catch (System.Exception ex)
                {
                    LogIt.Error("MissionService", ex.Message);
                }
            }
            // if the file does not exist, log error.
            else
            {
                LogIt.Error("MissionService", "The file does not exist on the path.");
                return;
            }
        }

        /// <summary>
        /// Gets the needed levels.
        /// </summary>
        /// <returns>The needed levels.</returns>
        public int GetNeededLevels()
        {
            //Prevents the player level from exceeding the level cap, which would break the progression.
            int tempPlayerLevel = SaveService.Instance.playerData.playerLevel;
            // Clamps the level to the cap. For example, with a cap of 25 a level-30 player reads
            // the row for level 25.
            if (tempPlayerLevel >= playerLevelCap)
            {
                tempPlayerLevel = playerLevelCap;
            }
            // missionsNeeded looks up levels[level - 1], so level 1 maps to the first row.
            return m_PlayerLevelDatabase.missionsNeeded(tempPlayerLevel).missionsNeeded;
        }

        public PlayerLevelData GetLevelData(int level)
        {
            return m_PlayerLevelDatabase.missionsNeeded(level);
        }

        /// <summary>
        /// Checks the mission completion.
        /// </summary>
        /// <returns>The mission completion.</returns>
        public bool CheckMissionCompletion(int index)
        {
            // A slot counts as complete when its progress has reached totalRequired. A slot past
            // the end of the list returns false.
            if (index < SaveService.Instance.playerData.currentMissions.Count &&
                SaveService.Instance.playerData.currentMissions[index].totalRequired <= SaveService.Instance.playerData.currentMissions[index].progress)
            {
                // Every call that returns true adds one to completedMissions and sends the
                // analytics event. Calling again on the same finished slot counts it again.
                SaveService.Instance.playerData.completedMissions++;
                Sony.Analytics.MissionCompleteEvent(SaveService.Instance.playerData.currentMissions[index].missionId,
                                    SaveService.Instance.playerData.currentMissions[index].cohort,
                                    SaveService.Instance.playerData.currentMissions[index].totalRequired);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// If the active mission is the default mission, replace it with a random mission
        /// </summary>
        public void RerollMissionIfNull()
        {
            // Developer Print Statement
            Debug.Log("Checking Mission State");
            // An empty saved list gives a default ActiveMission with no missionId, which triggers
            // the reroll below.
            ActiveMission activeMission = GetCurrentQuestState();

            // Players above the level cap are never given new missions here.
            if (string.IsNullOrEmpty(activeMission.missionId) &&
                SaveService.Instance.playerData.playerLevel <= playerLevelCap)
            {
                // roll new missions if we don't have any.
                RerollMissionList();
                activeMission = GetCurrentQuestState();
                string NewMissionName = activeMission.missionId == string.Empty ? "null" : activeMission.missionId;
                // Developer Print Statement
                Debug.Log("Mission State is " + NewMissionName);
            }
        }

        /// <summary>
        /// Rerolls all mission slots. Should only be run at the start of a run.
        /// </summary>
        public void RerollMissionList()
        {
            // Developer Print Statement
            Debug.Log("Changing Mission State");
            // This is the number of missions still needed at the current level. For example, 5
            // needed with 3 completed gives 2, so only two missions are rolled.
            var activeMissions = GetNeededLevels() - SaveService.Instance.playerData.completedMissions;
            // Developer Print Statement
            Debug.Log("Needed missions : " + activeMissions);

            // The list is cleared first so the duplicate filter in RerollQuest only compares
            // against missions rolled in this pass.
            ClearCurrentState();

            // At most three missions are rolled. Each RerollQuest call here appends to the empty
            // list, so the slot numbers only decide how many are added: 2 remaining rolls slots 1
            // and 2 and leaves a list of two.
            if (activeMissions >= 3)
                RerollQuest(0);

            if (activeMissions >= 2)
                RerollQuest(1);

            if (activeMissions >= 1)
                RerollQuest(2);

            return;
        }

        /// <summary>
        /// Rerolls missions as needed if there are missions with a null id in active missions
        /// </summary>
        public void RollEmptySlots()
        {
            // Developer Print Statement
            Debug.Log("Changing Mission State");
            // Tops the saved list up to the smaller of three and the remaining mission count. The
            // count is read again after each roll. For example, with 3 remaining and 1 saved, the
            // second check adds one (count 2) and the third adds another (count 3).
            var activeMissions = GetNeededLevels() - SaveService.Instance.playerData.completedMissions;
            // Developer Print Statement
            Debug.Log("Needed missions : " + activeMissions);

            // If no eligible mission exists, the count does not grow, so the later checks may try
            // again and also find nothing.
            if (activeMissions > 0 && SaveService.Instance.playerData.currentMissions.Count <= 0)
                RerollQuest(0);

            if (activeMissions > 1 && SaveService.Instance.playerData.currentMissions.Count <= 1)
                RerollQuest(1);

            if (activeMissions > 2 && SaveService.Instance.playerData.currentMissions.Count <= 2)
                RerollQuest(2);
            
            return;
        }
        
        /// <summary>
        /// As Rerolling can be used as a Boost, the Reset must be in a separate function.
        /// </summary>
        [ContextMenu("Reroll First Mission Slot")]
        public void RerollQuest()
        {
            // This path rolls slot 0 without clearing. A different mission there is removed and
            // the new one is appended, so it can end up at the end of the list.
            RerollQuest(0);
            DisplayCurrentState();

            return;
        }

        /// <summary>
        /// Removes a mission in a certain slot, then fills in the empty slots.
        /// </summary>
        /// <param name="slot">The slot to empty.</param>
        public void RefreshSlot(int slot)
        {
            // The slot must be within the saved list; List.RemoveAt throws
            // ArgumentOutOfRangeException otherwise. The replacement is appended by RollEmptySlots
            // rather than placed back at this index.
            SaveService.Instance.playerData.currentMissions.RemoveAt(slot);
            RollEmptySlots();

            return;
        }

        /// <summary>
        /// To be used for in game rerolling or checking empty slots
        /// </summary>
        /// <param name="slot">The slot to change.</param>
        public void RerollQuest(int slot)
        {
            //Prevents the player level from exceeding the level cap, which would break the progression.
            int tempPlayerLevel = SaveService.Instance.playerData.playerLevel;
            // Uses the same cap clamp as GetNeededLevels, so the level filter and the amount
            // calculation never see a level above the cap.
            if (tempPlayerLevel >= playerLevelCap)
            {
                tempPlayerLevel = playerLevelCap;
            }

            // Cohort 0 missions are added to every cohort's pool.
            var filteredMissions = new List<MissionData>(m_MissionDatabase.missions(currentCohort));
            filteredMissions.AddRange(m_MissionDatabase.missions(0));

            // Filter out missions above our level
            for (int index = filteredMissions.Count - 1; index >= 0; index--)
            {
                // Too High?
                if (filteredMissions[index].requiredLevel > tempPlayerLevel)
                {
                    // The loop runs from the end so that RemoveAt never shifts an entry that has
                    // not been checked yet.
                    filteredMissions.RemoveAt(index);
                    // continue and the break below stop the loop once the current entry is
                    // removed, so it is never read again.
                    continue;
                }
                // Already exists?
                for (int activeIndex = 0; activeIndex < SaveService.Instance.playerData.currentMissions.Count; activeIndex++)
                {
                    if (filteredMissions[index].ID == SaveService.Instance.playerData.currentMissions[activeIndex].missionId)
                    {
                        filteredMissions.RemoveAt(index);
                        break;
                    }
                }
            }            

            // If no missions found to choose from, bail.
            if (filteredMissions.Count > 0)
            {
                // Select a mission based on weight.
                var weightedRaffle = new WeightedRaffle<MissionData>();

                for (int index = filteredMissions.Count - 1; index >= 0; index--)
                {
                    // Each weight may be boosted by CalculateWeight. The order missions are added
                    // in only changes which zone each one gets, not its odds.
                    weightedRaffle.Add(filteredMissions[index], CalculateWeight(filteredMissions[index], tempPlayerLevel));
                }

                // The pool is known to be non-empty here, so the raffle always returns a mission
                // rather than null.
                var raffleResult = weightedRaffle.Roll();
                Debug.Log(raffleResult.ID);

                // The mission is saved with the current cohort, even when it came from the cohort
                // 0 part of the pool. The required amount is worked out from the capped level.
                var active = new ActiveMission(raffleResult.ID, currentCohort, CalculateAmount(raffleResult, tempPlayerLevel));

                // assign current mission
                SetCurrentQuestState(active, slot);

                UpdateUserViewedProgress();
            }
            else
            {
                Debug.LogWarning("No missions found to choose from.");
            }
        }

        /// <summary>
        /// Gets the missions from the game object and saves them locally
        /// </summary>
        public void PullDownMissions()
        {
            // Copies each saved mission with its MissionData attached. FinalizeMissions reads
            // mission.timeframeMod, so this call must come first.
            currentMissions = GetCurrentStates();
        }

        /// <summary>
        /// Process which of the run's missions still need to be added to the total.
        /// </summary>
        public void FinalizeMissions()
        {
            var temp = "Finalizing Missions \n";
            for(int i = 0; i < currentMissions.Count; i++)
            {
                // An InOneGame mission that did not finish during the run is left out of the
                // write-back, so its saved entry keeps the progress it had before the run.
                if(currentMissions[i].mission.timeframeMod == TimeframeModifier.InOneGame)
                {
                    if(currentMissions[i].progress < currentMissions[i].totalRequired)
                    {                        
                        Debug.Log("removing mission");
                        currentMissions.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the next entry, which has moved into
                        // position i, from being skipped.
                        i--;
                        continue;
                    }
                }

                temp += currentMissions[i] + "\n";
            }

            Debug.Log(temp);
            // Entries are written back by mission ID rather than by position. Missions removed
            // above are therefore not touched in the save.
            SetCurrentStates(currentMissions);
            // Clearing means gameplay hooks called after finalizing change nothing until the next
            // PullDownMissions.
            currentMissions.Clear();
        }

        /// <summary>
        /// Passes a popped bubble on to every active mission.
        /// </summary>
        /// <param name="bubble">Bubble.</param>
        public void BubblePopped(IBubble bubble)
        {
            for(int i = 0; i < currentMissions.Count; i++)
            {
                // The handler's return value replaces the list entry, so the change is only kept
                // by storing it back. It reaches the save only through FinalizeMissions.
                currentMissions[i] = currentMissions[i].BubblePopped(bubble);
            }
        }

        public void BubbleDropped(IBubble bubble)
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].BubbleDropped(bubble);
            }
        }

        public void PowerupActivated(IBubble bubble)
        {
            for(int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].PowerupActivated(bubble);
            }
        }

        public void SuperActivated()
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].SuperActivated();
            }
        }

        public void ScorePoints(int points)
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                // Points go to the run copy of every mission. Each mission decides for itself
                // whether they count.
                currentMissions[i] = currentMissions[i].ScorePoints(points);
            }
        }
        
        public void ScoreFrenzyPoints(int points)
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].ScoreFrenzyPoints(points);
            }
        }

        public void EnterFrenzy()
        {
            for(int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].EnterFrenzy();
            }
        }

        public void NewHighScore()
        {
            for(int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].NewHighScore();
            }
            
        }

        public void PlayRound()
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].PlayRound();
            }
        }

        public void CollectEmojis(int amount)
        {
            for(int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].CollectEmojis(amount);
            }
        }

        public void CollectEmojiCharacter(int amount)
        {
            for (int i = 0; i < currentMissions.Count; i++)
            {
                currentMissions[i] = currentMissions[i].CollectEmojiCharacter(amount);
            }
        }
        #region save_quest_progress

        /// <summary>
        /// Gets the saved state of the mission in a slot, with its mission data attached.
        /// </summary>
        /// <returns></returns>
        public ActiveMission GetCurrentQuestState(int slot = 0)
        {
            // A missing saved list is replaced with an empty one, so later callers can rely on it
            // not being null.
            if (SaveService.Instance.playerData.currentMissions == null)
            {
                SaveService.Instance.playerData.currentMissions = new List<ActiveMission>();
            }

            if (SaveService.Instance.playerData.currentMissions.Count == 0)
            {
                // An empty list returns a default state instead of throwing. A slot past the end
                // of a non-empty list still throws.
                return default(ActiveMission);
            }
            
            var state = SaveService.Instance.playerData.currentMissions[slot];
            // The lookup uses the cohort saved with the mission, not the current one, so missions
            // keep their data after a cohort change.
            var data = GetMissionData(state.missionId, state.cohort);
            if(data != null)
            {
                state.mission = data;
            }
            else
            {
                // If no data is found, the state is returned without its mission attached. Code
                // that reads state.mission will then find it unset.
                Debug.Log("Mission " + state.missionId + " not found in cohort " + state.cohort + ".");
            }
            return state;
        }

        public List<ActiveMission> GetCurrentStates()
        {
            var returnValue = new List<ActiveMission>();
            for (int index = 0; index < SaveService.Instance.playerData.currentMissions.Count; index++)
                returnValue.Add(GetCurrentQuestState(index));

            return returnValue;
        }

        public void SetCurrentStates(List<ActiveMission> states)
        {
            // The loop stops at the shorter of the saved list and the given list. Each state is
            // matched to its saved entry by ID.
            for (int index = 0; index < SaveService.Instance.playerData.currentMissions.Count && index < states.Count; index++)
                SetCurrentQuestState(states[index]);
        }

        public void SetCurrentQuestState(ActiveMission active, int slot = -1)
        {
            // With no slot given, the entry is found by mission ID. If there is no match, the slot
            // stays -1 and nothing is saved.
            if (slot < 0)
            {
                // look for a matching ID
                slot = FindMatchingActiveMission(active.missionId);
            }

            if (slot >= 0)
            {
                if (slot < SaveService.Instance.playerData.currentMissions.Count)
                {
                    // The same mission in the slot is overwritten in place and saved.
                    if (SaveService.Instance.playerData.currentMissions[slot].missionId == active.missionId)
                    {
                        SaveService.Instance.playerData.currentMissions[slot] = active;
                        SaveService.Instance.Save(false);
                    }
                    else
                    {
                        // remove existing quest                        
                        SaveService.Instance.playerData.currentMissions.RemoveAt(slot);
                        // A different mission is removed and the new one appended, so the order of
                        // the list changes. The save happens inside AddCurrentQuestState.
                        AddCurrentQuestState(active);
                    }
                }
                else
                {
                    // A slot at or past the end of the list appends instead.
                    AddCurrentQuestState(active);
                }
            }
        }

        public void AddCurrentQuestState(ActiveMission active)
        {
            // The mission is only appended and saved when its ID is not already in the list. A
            // duplicate is ignored without saving.
            int id = FindMatchingActiveMission(active.missionId);
            if(id < 0)
            {
                SaveService.Instance.playerData.currentMissions.Add(active);
                SaveService.Instance.Save(false);
            }
        }

        public int FindMatchingActiveMission(string id)
        {
            // A linear search that returns the first slot with this ID, or -1 if there is none.
            for (int index = 0; index < SaveService.Instance.playerData.currentMissions.Count; index++)
            {
                if (SaveService.Instance.playerData.currentMissions[index].missionId == id)
                {
                    return index;
                }
            }

            return -1;
        }

        public int CalculateAmount(MissionData mission, int playerlevel)
        {
            return m_MissionDatabase.CalculateMissionRequirements(mission, playerlevel);
        }

        /// <summary>
        /// Calculates the weight.
        /// </summary>
        /// <returns>float</returns>
        /// <param name="mission">Mission.</param>
        /// <param name="playerlevel">Playerlevel.</param>
        public float CalculateWeight(MissionData mission, int playerlevel)
        {
            float weightValue = mission.weight;
            // Low-level players get a boosted weight. For example, weight 10 with a modifier of
            // 0.5 gives 15 while the level is below maxLevelForWeightBoost, and 10 from that level
            // on.
            if (playerlevel < mission.maxLevelForWeightBoost)
            {
                weightValue += (weightValue * m_MissionDatabase.weightModifier);
            }

            return weightValue;
        }

        public void UpdateUserViewedProgress()
        {

        }

        #endregion
        #region debugging

        [ContextMenu("Display Mission State")]
        public void DisplayCurrentState()
        {
            var temp = string.Empty;
            // Each line goes through GetCurrentQuestState, so it shows the saved state with its
            // mission data attached.
            for(int i = 0; i < SaveService.Instance.playerData.currentMissions.Count; i++)
            {
                temp += GetCurrentQuestState(i).ToString() + "\n";
            }
            Debug.Log(temp);
        }

        [ContextMenu("Force Cohort CONTROL")]
        public void ForceCohortControl()
        {
            // These context-menu entries pass cohort names to SetCohort, which turns them into
            // list indices.
            SetCohort("CONTROL");
        }

        [ContextMenu("Force Cohort A")]
        public void ForceCohortA()
        {
            SetCohort("A");
        }

        [ContextMenu("Force Cohort B")]
        public void ForceCohortB()
        {
            SetCohort("B");
        }

        [ContextMenu("Display Mission Cohort")]
        public void DisplayCohort()
        {
            Debug.Log("Cohort : " + currentCohort);
        }

        [ContextMenu("Clear all Missions")]
        public void ClearCurrentState()
        {
            // This only empties the list in memory. It reaches the save when a later call saves
            // the player data.
            SaveService.Instance.playerData.currentMissions.Clear();
        }

        #endregion
    }
}
