/*
 * Keeps a table of filenames to Unix seconds, stored as JSON in PlayerPrefs. Initialize loads that
 * table, and each SetTimestamp rewrites and saves it whole. Initialize must run before anything
 * else: otherwise stored entries are invisible, and the next SetTimestamp replaces them with the
 * in-memory table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.ServerService
{
    public class FileTimestamps
    {
        private const string PREFS_KEY = "DownloadManager_FileTimestamps";

        private Dictionary<string, long> m_timestamps = new Dictionary<string, long>();

        public void Initialize()
        {
            string json = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                m_timestamps = JsonConvert.DeserializeObject<Dictionary<string, long>>(json);
            }
        }

        public List<string> GetFilenames()
        {
            return new List<string>(m_timestamps.Keys);
        }

        public bool HasTimestamp(string filename)
        {
            return m_timestamps.ContainsKey(filename);
        }

        public DateTimeOffset GetTimestamp(string filename)
        {
            long seconds;
            if (m_timestamps.TryGetValue(filename, out seconds))
            {
                return DateTimeOffset.FromUnixTimeSeconds(seconds);
            }
            // A file with no entry gives default(DateTimeOffset), which is not the Unix epoch; use
            // HasTimestamp to tell the two cases apart.
            return default(DateTimeOffset);
        }

        public void SetTimestamp(string filename, DateTimeOffset timestamp)
        {
            // Kept to whole seconds, so a time of 10:00:00.900 reads back as 10:00:00.
            m_timestamps[filename] = timestamp.ToUnixTimeSeconds();
            PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(m_timestamps));
            PlayerPrefs.Save();
        }
    }
}
