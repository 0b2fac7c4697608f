/*
 * Serializable record of one player's saved state: profile, progress, currencies, hearts and their
 * timer, free boosters, and per-level results. SaveLevelResult keeps one entry per level index and
 * also tracks the overall best score. The three tracked currency methods change balances through
 * AddCurrency and report the same signed amount to Analytics.
 */
using System;
using System.Collections.Generic;
using Sony;
using UnityEngine;

namespace QuameVio.Emoji
{
    [Serializable]
    public class PlayerData
    {
        public string playerId;
        public string facebookId;
        /// <summary>
        /// A value of 0 reads as unset, since CoppaCompliance treats only ages above 0 as set.
        /// </summary>
        public int playerAge;
        public int playerLevel = 1;
        public int completedMissions;
        public List<ActiveMission> currentMissions = new List<ActiveMission>();
        public List<MaxLevelWinData> maxLevelWins = new List<MaxLevelWinData>();
        public CharacterEnum activeCharacter = CharacterEnum.HIFIVE;
        public EmojiLocationEnum activeLocation = EmojiLocationEnum.Textopolis;
        public int completedLocationIndex;
        public int hiFiveLevel;
        public int geneLevel = -1;
        public int jailBreakLevel = -1;
        public List<EmojiRescueData> emojiSavedData = new List<EmojiRescueData>();
        public int coins;
        public int gems;
        public int hearts = 5;
        public int heartsRefillLimit = 5;
        /// <summary>
        /// Initialisers run when the object is created, so the heart timer starts then; ResetTimer
        /// restarts it from now.
        /// </summary>
        public DateTimeOffset heartTimerStart = DateTimeOffset.Now;
        public int freeTimers;
        public int freeSuperfills;
        public int freeScoreBoosters;
        public int freeDoubleBoxes;
        public int freeRainbowQueues;
        public int highestScore;
        public List<LevelResult> levelResults = new List<LevelResult>();
        public DateTimeOffset playerLastScored = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        public DateTimeOffset playerLastRewarded = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        public int forcedBackground;
        public float BaseScoreMultiplier = 1f;
        public bool hasReceivedFbConnectIncent;

        public void ResetTimer()
        {
            heartTimerStart = DateTimeOffset.Now;
        }

        public void SaveLevelResult(LevelResult result)
        {
            // Find returns the first entry with this level index, or null if there is none.
            LevelResult best = levelResults.Find(r => r.levelIndex == result.levelIndex);
            if (best == null)
            {
                // Stores the passed object itself.
                levelResults.Add(result);
            }
            else if (result.score > best.score)
            {
                // Only a higher score changes the entry, and stars keep the larger value. A stored
                // 900 with 2 stars and a new 1200 with 1 star give 1200 with 2 stars. A new 800
                // with 3 stars changes nothing.
                best.score = result.score;
                best.stars = Mathf.Max(best.stars, result.stars);
            }
            // Checked for every result, including first results for a level and non-improving
            // ones.
            if (result.score > highestScore)
            {
                highestScore = result.score;
            }
        }

        public void SpendCurrencyTracked(int amount, string itemName, int quantity, CurrencyTypeEnum currency, CurrencyEffectorEnum effector)
        {
            // Applies the negated amount, so spending 50 coins from 120 leaves 70 and Analytics
            // receives -50.
            AddCurrency(currency, -amount);
            Analytics.CurrencyEvent(currency, effector, -amount);
        }

        public void ReceivedCurrencyTracked(int amount, string source, CurrencyTypeEnum currency, bool isRealMoney, CurrencyEffectorEnum effector)
        {
            AddCurrency(currency, amount);
            Analytics.CurrencyEvent(currency, effector, amount);
        }

        public void RefundCurrencyTracked(int amount, string itemName, int quantity, CurrencyTypeEnum currency, CurrencyEffectorEnum effector)
        {
            AddCurrency(currency, amount);
            Analytics.CurrencyEvent(currency, effector, amount);
        }

        private void AddCurrency(CurrencyTypeEnum currency, int amount)
        {
            // A currency other than coins, gems or hearts changes no balance here, though the
            // tracked methods still report it to Analytics.
            switch (currency)
            {
                case CurrencyTypeEnum.COINS:
                    coins += amount;
                    break;
                case CurrencyTypeEnum.GEMS:
                    gems += amount;
                    break;
                case CurrencyTypeEnum.HEARTS:
                    hearts += amount;
                    break;
            }
        }
    }
}
