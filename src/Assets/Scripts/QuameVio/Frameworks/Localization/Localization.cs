/*
 * Keeps a string-to-string text table that is loaded lazily from a JSON resource named after the
 * language. GetText falls back to the key itself. ApplyServerFile merges a JSON file from disk
 * over the table and raises LanguageChangeEvent so that subscribed components redraw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Frameworks.Localization
{
    public static class Localization
    {
        private static Dictionary<string, string> s_texts;
        private static string s_language = "English";

        // The texts of the language that ships with the game (Resources/Localization/<language>), then any server file's.
        private static Dictionary<string, string> Texts
        {
            get
            {
                // Loaded on first use; a missing resource gives an empty table, so every lookup
                // then returns its key.
                if (s_texts == null)
                {
                    TextAsset file = Resources.Load<TextAsset>("Localization/" + s_language);
                    s_texts = file != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text) : new Dictionary<string, string>();
                }
                return s_texts;
            }
        }

        public static event Action LanguageChangeEvent;

        public static string GetText(string key)
        {
            string text;
            if (key != null && Texts.TryGetValue(key, out text))
            {
                return text;
            }
            // A key that is null or missing is returned as it is, so null gives null and an
            // unknown id shows as itself.
            return key;
        }

        public static string GetLanguage()
        {
            return s_language;
        }

        public static string ConvertInt(int value)
        {
            // N0 formats with group separators and no decimals in the current culture: 1234567
            // becomes "1,234,567" under en-US.
            return value.ToString("N0");
        }

        public static string ConvertFloat(float value, string format)
        {
            return value.ToString(format);
        }

        public static void ApplyServerFile(string fullLocalPath)
        {
            if (!File.Exists(fullLocalPath))
            {
                Debug.LogError("Localization file not found - " + fullLocalPath);
                return;
            }
            Dictionary<string, string> texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fullLocalPath));
            foreach (KeyValuePair<string, string> pair in texts)
            {
                // Going through Texts loads the shipped table first; file entries then overwrite
                // matching keys and add new ones, and the other shipped texts stay.
                Texts[pair.Key] = pair.Value;
            }
            if (LanguageChangeEvent != null)
            {
                LanguageChangeEvent();
            }
        }
    }
}
