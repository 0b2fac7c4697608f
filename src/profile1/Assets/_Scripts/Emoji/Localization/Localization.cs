using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Frameworks.Localization
{
    public static class Localization
    {
        private static Dictionary<string, string> s_texts = new Dictionary<string, string>();
        private static string s_language = "English";

        public static event Action LanguageChangeEvent;

        public static string GetText(string key)
        {
            string text;
            if (key != null && s_texts.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        public static string GetLanguage()
        {
            return s_language;
        }

        public static string ConvertInt(int value)
        {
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
                s_texts[pair.Key] = pair.Value;
            }
            if (LanguageChangeEvent != null)
            {
                LanguageChangeEvent();
            }
        }
    }
}
