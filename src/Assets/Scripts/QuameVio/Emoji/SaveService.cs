/*
 * Instance finds a SaveService in the scene or creates one, and that object's Awake loads the
 * profile file, or a new profile with the starting heart count, into m_playerData. Save always
 * rewrites the local file and sends the profile to the server only when asked and a facebookId is
 * set. Destroy, pause and quit make local-only saves. SyncPlayerData fetches the server copy,
 * merges it into the local profile, saves locally, then uploads the result and raises
 * CloudSyncCompletedEvent when the upload succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Keeps the player's profile: a JSON file in Application.persistentDataPath, loaded on start,
    /// and, for Facebook players, a copy on the player data server (EmojiDynamoDB).
    /// </summary>
    public class SaveService : MonoBehaviour
    {
        private const string FILE_NAME = "playerData.json";

        /// <summary>
        /// Set by the newest SaveService's Awake or by Instance on first use; a destroyed instance
        /// compares equal to null under Unity's == operator, so Instance then searches again.
        /// </summary>
        private static SaveService s_instance;

        private PlayerData m_playerData;

        public event Action CloudSyncCompletedEvent;

        public static SaveService Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // If no SaveService is found, a new GameObject gets one, and its Awake runs
                    // inside AddComponent, setting s_instance and loading the profile before this
                    // returns.
                    s_instance = FindObjectOfType<SaveService>();
                    if (s_instance == null)
                    {
                        s_instance = new GameObject("SaveService").AddComponent<SaveService>();
                    }
                }
                return s_instance;
            }
        }

        public PlayerData playerData
        {
            get
            {
                // Load always leaves a profile, so after this call the field is never null.
                if (m_playerData == null)
                {
                    Load();
                }
                return m_playerData;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        // Each scene has its own SaveService (scene components point at it); it reads the file that the last one saved.
        private void Awake()
        {
            s_instance = this;
            Load();
        }

        private void OnDestroy()
        {
            // Skips the save if no profile was ever loaded.
            if (m_playerData != null)
            {
                Save(false);
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                // Saves only when the app goes to the background, not when it resumes.
                Save(false);
            }
        }

        private void OnApplicationQuit()
        {
            Save(false);
        }

        private void Load()
        {
            if (File.Exists(FilePath))
            {
                try
                {
                    // A file that fails to parse is logged and a fresh profile is built below
                    // instead; the unreadable file is overwritten by the next Save.
                    m_playerData = JsonConvert.DeserializeObject<PlayerData>(File.ReadAllText(FilePath));
                }
                catch (Exception e)
                {
                    LogIt.Warn(this, "Could not read saved profile: " + e.Message);
                }
            }
            if (m_playerData == null)
            {
                m_playerData = new PlayerData();
                // Only a new profile takes its starting hearts from ArBTestingService; a loaded
                // profile keeps its own count.
                m_playerData.hearts = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartStartingQuantity);
            }
            // A profile without an id (a new one, or one written by hand) gets this device's.
            if (string.IsNullOrEmpty(m_playerData.playerId))
            {
                m_playerData.playerId = SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// The parameterless Save also sends the cloud copy when a facebookId is set, unlike the
        /// lifecycle saves, which pass false.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        public void Save(bool saveToCloud)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // Creating a folder that already exists is a no-op; the file is then rewritten whole
            // as indented JSON.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(playerData, Formatting.Indented));
            if (saveToCloud && !string.IsNullOrEmpty(playerData.facebookId))
            {
                // The local file is already written; the server result is only logged.
                ServerDB.SavePlayer(success => LogIt.Log(this, "Cloud save " + (success ? "done" : "failed")), playerData);
            }
        }

        public void SyncPlayerData(Action<bool> callback)
        {
            // Facebook players are looked up by facebookId and everyone else by playerId, and the
            // bool tells the lookup which id it was given.
            bool byFacebook = !string.IsNullOrEmpty(playerData.facebookId);
            ServerDB.LoadPlayerById((success, notFound, badData, serverData) =>
            {
                // Success with data merges it. A not-found result skips the merge and uploads the
                // local profile as it is. Any other outcome, including success without data,
                // reports false and saves nothing.
                if (success && serverData != null)
                {
                    MergeServerData(serverData);
                }
                else if (!notFound)
                {
                    LogIt.Warn(this, "Cloud sync failed");
                    callback(false);
                    return;
                }
                // The merged profile reaches the local file before the upload, so it is kept even
                // if the upload fails.
                Save(false);
                ServerDB.SavePlayer(saved =>
                {
                    // The event fires only on a successful upload; the callback receives the
                    // upload result either way.
                    if (saved && CloudSyncCompletedEvent != null)
                    {
                        CloudSyncCompletedEvent();
                    }
                    callback(saved);
                }, playerData);
            }, byFacebook ? playerData.facebookId : playerData.playerId, byFacebook);
        }

        /// <summary>
        /// Merges the given data as if it came from the server and saves, with no server lookup,
        /// then reports true.
        /// </summary>
        public void Selbetia_TestDataMergeEvent(PlayerData serverData, bool saveToCloud, Action<bool> callback)
        {
            MergeServerData(serverData);
            Save(saveToCloud);
            callback(true);
        }

        private EmojiDynamoDB ServerDB
        {
            get
            {
                EmojiDynamoDB db = FindObjectOfType<EmojiDynamoDB>();
                // Uses any EmojiDynamoDB in the scene, otherwise adds one to this GameObject; the
                // lookup runs on every access.
                return db != null ? db : gameObject.AddComponent<EmojiDynamoDB>();
            }
        }

        /// <summary>
        /// Keeps the progress of whichever profile has the higher player level, and the best of both for
        /// currencies, scores, character levels and rescued emojis.
        /// </summary>
        private void MergeServerData(PlayerData server)
        {
            PlayerData local = playerData;
            // A tie keeps the local profile: local level 12 against server 12 keeps local, while
            // server 13 keeps the server's profile object and copies the ids and maxima into it.
            PlayerData merged = server.playerLevel > local.playerLevel ? server : local;
            PlayerData other = merged == local ? server : local;
            // The merged profile always keeps this device's playerId, and the local facebookId
            // unless that is empty.
            merged.playerId = local.playerId;
            merged.facebookId = string.IsNullOrEmpty(local.facebookId) ? server.facebookId : local.facebookId;
            merged.playerAge = Math.Max(local.playerAge, server.playerAge);
            // Each of these fields takes the larger of the two values: merged 50 coins against
            // other 80 gives 80.
            merged.coins = Math.Max(merged.coins, other.coins);
            merged.gems = Math.Max(merged.gems, other.gems);
            merged.highestScore = Math.Max(merged.highestScore, other.highestScore);
            merged.completedLocationIndex = Math.Max(merged.completedLocationIndex, other.completedLocationIndex);
            merged.hiFiveLevel = Math.Max(merged.hiFiveLevel, other.hiFiveLevel);
            merged.geneLevel = Math.Max(merged.geneLevel, other.geneLevel);
            merged.jailBreakLevel = Math.Max(merged.jailBreakLevel, other.jailBreakLevel);
            merged.hasReceivedFbConnectIncent |= other.hasReceivedFbConnectIncent;

            // Starts from a new list holding the winning profile's entries, treating a null list
            // as empty.
            List<EmojiRescueData> emojis = new List<EmojiRescueData>(merged.emojiSavedData ?? new List<EmojiRescueData>());
            foreach (EmojiRescueData theirs in other.emojiSavedData ?? new List<EmojiRescueData>())
            {
                // Entries are matched by Id: an entry only the other profile has is appended. An
                // entry both profiles have keeps the larger count and progress, and its flags are
                // set if either side's flag is.
                int index = emojis.FindIndex(e => e.Id == theirs.Id);
                if (index < 0)
                {
                    emojis.Add(theirs);
                    continue;
                }
                EmojiRescueData mine = emojis[index];
                mine.AmountRescued = Math.Max(mine.AmountRescued, theirs.AmountRescued);
                mine.ProgressBar = Math.Max(mine.ProgressBar, theirs.ProgressBar);
                mine.IsUnlocked |= theirs.IsUnlocked;
                mine.DidPlayCollectionAnimation |= theirs.DidPlayCollectionAnimation;
                // Writing the entry back keeps the changes in case EmojiRescueData is a struct,
                // where mine would be a copy.
                emojis[index] = mine;
            }
            merged.emojiSavedData = emojis;
            // Replaces the held profile; when the server copy won, the previous local object is
            // dropped.
            m_playerData = merged;

            BaseEmojiRescueService rescueService = FindObjectOfType<BaseEmojiRescueService>();
            if (rescueService != null)
            {
                // A rescue service in the scene, if any, has ForceServerRefresh called on it once
                // the merged profile is in place.
                rescueService.ForceServerRefresh();
            }
        }
    }
}
