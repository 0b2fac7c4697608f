/*
 * Awards the item named DailyRewardSmallGold at most once per local calendar day, keeping the last
 * award day in PlayerPrefs as yyyy-MM-dd.
 */
using System;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class DailiesManager
    {
        private const string LAST_DAILY_KEY = "LastDailyReward";

        public static readonly DailiesManager instance = new DailiesManager();

        public static void CheckForReward()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (PlayerPrefs.GetString(LAST_DAILY_KEY, string.Empty) == today)
            {
                return;
            }
            // The day is stored before the item lookup, so today still counts as claimed even when
            // the item is missing.
            PlayerPrefs.SetString(LAST_DAILY_KEY, today);
            ItemData reward = ItemService.GetItemByName("DailyRewardSmallGold");
            if (reward != null)
            {
                ItemService.AwardItem(reward, Sony.CurrencyEffectorEnum.DAILYGIFT);
            }
        }

        public void TestDaily()
        {
            // Clearing the stored day makes the next check award again.
            PlayerPrefs.SetString(LAST_DAILY_KEY, string.Empty);
            CheckForReward();
        }
    }
}
