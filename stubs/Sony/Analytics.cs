// Stand-in for the publisher layer's Sony.Analytics (DeltaDNA events): every event goes to the log (see DESIGN.md).
// Game enums (currency, character, emoji set) arrive as System.Enum: this assembly cannot name game types.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Sony
{
    /// <summary>
    /// Each method passes its name and arguments to Log, which writes one Debug.Log line such as
    /// Analytics TutorialEvent(intro, 2); CustomEvent is logged under its own event name, and
    /// RealTransactionEvent keeps only the product's definition id.
    /// </summary>
    public static class Analytics
    {
        private static void Log(string eventName, params object[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = Format(values[i]);
            }
            Debug.Log("Analytics " + eventName + "(" + string.Join(", ", parts) + ")");
        }

        /// <summary>
        /// The string check comes before the IEnumerable one so a string is not printed character
        /// by character; dictionaries become {key=value, ...}, other enumerables [a, b] with each
        /// element formatted again, and null prints as null.
        /// </summary>
        private static string Format(object value)
        {
            if (value == null) return "null";
            if (value is string) return (string)value;
            IDictionary dictionary = value as IDictionary;
            List<string> items = new List<string>();
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary) items.Add(entry.Key + "=" + Format(entry.Value));
                return "{" + string.Join(", ", items) + "}";
            }
            IEnumerable list = value as IEnumerable;
            if (list == null) return value.ToString();
            foreach (object item in list) items.Add(Format(item));
            return "[" + string.Join(", ", items) + "]";
        }

        public static void BasicEvent(string eventName) { Log("BasicEvent", eventName); }

        public static void CustomEvent(string eventName, Dictionary<string, object> payload) { Log(eventName, payload); }

        public static void CurrencyEvent(Enum currency, CurrencyEffectorEnum effector, int amount = 1)
        {
            Log("CurrencyEvent", currency, effector, amount);
        }

        public static void StoreEvent(Enum currency, StoreEffectorEnum effector, string item = null)
        {
            Log("StoreEvent", currency, effector, item);
        }

        public static void VirtualTransactionEvent(string item, int amount, Enum currency, int cost)
        {
            Log("VirtualTransactionEvent", item, amount, currency, cost);
        }

        public static void RealTransactionEvent(Product product, string item, int amount)
        {
            Log("RealTransactionEvent", product == null ? null : product.definition.id, item, amount);
        }

        public static void FacebookEvent(FacebookEffectorEnum effector, string placement, bool success, int score = 0)
        {
            Log("FacebookEvent", effector, placement, success, score);
        }

        public static void UpdateUserProperties(string userName, int age, int level)
        {
            Log("UpdateUserProperties", userName, age, level);
        }

        public static void TutorialEvent(string tutorialId, int step) { Log("TutorialEvent", tutorialId, step); }

        public static void LevelStartedEvent(Enum character, bool extraTime, bool superFill, bool doubleBoxes, bool bonusScore, bool rainbowQueue)
        {
            Log("LevelStartedEvent", character, extraTime, superFill, doubleBoxes, bonusScore, rainbowQueue);
        }

        public static void MissionAssignedEvent(string missionId, int cohort, int totalRequired)
        {
            Log("MissionAssignedEvent", missionId, cohort, totalRequired);
        }

        public static void MissionProgressEvent(string missionId, int cohort, int totalRequired, int progress)
        {
            Log("MissionProgressEvent", missionId, cohort, totalRequired, progress);
        }

        public static void MissionCompleteEvent(string missionId, int cohort, int totalRequired)
        {
            Log("MissionCompleteEvent", missionId, cohort, totalRequired);
        }

        public static void SwapMissionEvent(string missionId, int cohort, int progress, int totalRequired)
        {
            Log("SwapMissionEvent", missionId, cohort, progress, totalRequired);
        }

        public static void PlayerLevelProgressEvent(int completedMissions, int neededMissions)
        {
            Log("PlayerLevelProgressEvent", completedMissions, neededMissions);
        }

        public static void PlayerLevelUpEvent(int neededMissions) { Log("PlayerLevelUpEvent", neededMissions); }

        public static void MaxLevelRewardEvent(int level, int quantity) { Log("MaxLevelRewardEvent", level, quantity); }

        public static void CharacterUnlockedEvent(Enum character) { Log("CharacterUnlockedEvent", character); }

        public static void CharacterLevelUpEvent(Enum character, int level) { Log("CharacterLevelUpEvent", character, level); }

        public static void EmojiSetCompleteEvent(Enum emojiSet) { Log("EmojiSetCompleteEvent", emojiSet); }

        public static void EmojiSetProgressEvent(Enum emojiSet, int coinsGiven, List<int> progress, List<int> max)
        {
            Log("EmojiSetProgressEvent", emojiSet, coinsGiven, progress, max);
        }

        public static void EmojiCharacterSetProgressEvent(Enum character, int level, int coinsGiven, List<int> progress, List<int> max)
        {
            Log("EmojiCharacterSetProgressEvent", character, level, coinsGiven, progress, max);
        }
    }
}
