/*
 * Keeps a local, PlayerPrefs-backed copy of the player's weekly friends leaderboard, refreshes it
 * from the score server on a timer, reports new high scores and hands out a weekly rank reward.
 * Requests reach UpdateCacheRequest through RequestLeaderboard or the Update timer. A non-null
 * m_currentCallback marks a fetch in flight, and later requests wait in m_callbackQueue.
 * ConvertToData answers the caller, stores this-week results in the cache and starts the next
 * queued fetch. CheckForReward chains an internet check, a last-week server request and
 * RewardCheckLeaderCallback, and every week boundary comes from StartOfWeek with Sunday as the
 * first day.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;
using UnityEngine;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Base leaderboard service.
    /// </summary>
    public class BaseLeaderboardService : MonoBehaviour
    {
        /// <summary>
        /// Seconds before the first automatic refresh after load; m_timer starts at this value.
        /// </summary>
        private const float INITIAL_START_DELAY = 15f;
        /// <summary>
        /// Seconds between automatic refreshes; every fetch resets m_timer to this value.
        /// </summary>
        private const float PERIODIC_DELAY = 120f;
        /// <summary>
        /// Caller of the fetch in flight. While it is non-null, RequestLeaderboard queues new
        /// requests and Update skips its refresh; ConvertToData clears it.
        /// </summary>
        private Action<bool,List<LeaderboardData>> m_currentCallback;
        private float m_timer = INITIAL_START_DELAY;
        private List<LeaderboardData> m_cacheData = new List<LeaderboardData>();
        /// <summary>
        /// Set by ReportNewHighScore when the new score beats the cached one; HandleHiscoreCallback
        /// then zeroes the timer so the next Update refetches.
        /// </summary>
        private bool m_forceCacheUpdate;
        /// <summary>
        /// Which board the fetch in flight is for; only this-week results are written to the cache.
        /// </summary>
        private bool m_thisWeek = true;
        /// <summary>
        /// Time of the last SaveCache. It starts at MinValue and LoadCache does not set it, so
        /// after launch a cacheOk request still goes to the server until a fetch has been saved.
        /// </summary>
        private DateTimeOffset m_lastCached = DateTimeOffset.MinValue;
        private PopupService m_popupService;
        private EmojiDynamoDB m_serverDB;

        /// <summary>
        /// Key prefix: prefix plus "Count" holds the entry count, and prefix plus "Index" plus i
        /// holds the JSON of entry i.
        /// </summary>
        private readonly string PLAYER_PREF = "LeaderboardCachePref";

        /// <summary>
        /// True while the flag written by ConvertToData exists, that is, after a this-week fetch
        /// found the player at a lower index than the stored LeaderBoardRank.
        /// </summary>
        public static bool isBadged { get { return PlayerPrefs.HasKey("ShouldBeBadged"); } }

        public PopupService popupService
        {
            // Looked up in the scene on first use and kept; OpenBoxRewardPopup relies on this
            // getter having filled m_popupService before it uses the field.
            get { if (m_popupService == null) { m_popupService = FindObjectOfType<PopupService>(); } return m_popupService; }
        }

        private EmojiDynamoDB serverDB
        {
            get { if (m_serverDB == null) { m_serverDB = FindObjectOfType<EmojiDynamoDB>(); } return m_serverDB; }
        }

        private List<CallbackQueue> m_callbackQueue = new List<CallbackQueue>();

        private static BaseLeaderboardService m_instance;
        public static BaseLeaderboardService instance { get { return m_instance; } }

        private void Awake()
        {
            // Only the first instance loads the saved cache and becomes the static instance; a
            // later one keeps an empty cache and does not replace it.
            if (m_instance == null)
            {
                LoadCache();
                m_instance = this;
            }
        }

        private void Update()
        {
            // Counts down every frame. At zero it starts a this-week refresh, or, when a fetch is
            // already running, waits another PERIODIC_DELAY instead of queueing a second one.
            m_timer -= Time.deltaTime;
            if(m_timer < 0)
            {
                if(m_currentCallback == null)
                {
                    UpdateCacheRequest(PlaceholderCallback, true);
                }
                else
                {
                    m_timer = PERIODIC_DELAY;
                }
            }
        }

        /// <summary>
        /// Testing leaderboard times
        /// </summary>
        [ContextMenu("Test Leaderboard")]
        public void TestBoard()
        {
            // MinValue plus 7 days lies in a week long past, so the last-rewarded test passes; the
            // level and last-scored tests still apply.
            SaveService.Instance.playerData.playerLastRewarded = DateTimeOffset.MinValue.AddDays(7);
            CheckForReward();
        }

        /// <summary>
        /// Outer accessor to check last reward time.  This checks for all requirements for a new gift.
        /// </summary>
        public static void CheckForReward()
        {
            // Three gates in order: level above 1; the week of the last score began under 14 days
            // ago, so the player scored this week or last; the week of the last reward began over
            // 7 days ago. Example: last scored on Tuesday of last week and now Wednesday, so that
            // week's Sunday was 10 days ago and the second gate passes.
            if(SaveService.Instance.playerData.playerLevel > 1)
            {
                if ((DateTimeOffset.Now - StartOfWeek(SaveService.Instance.playerData.playerLastScored, DayOfWeek.Sunday)).CompareTo(new TimeSpan(14, 0, 0, 0)) < 0)
                {
                    if ((DateTimeOffset.Now - StartOfWeek(SaveService.Instance.playerData.playerLastRewarded, DayOfWeek.Sunday)).CompareTo(new TimeSpan(7, 0, 0, 0)) > 0)
                    {
                        // Goes through the static instance, so Awake must already have run; the
                        // callback continues only when a connection is found.
                        FindObjectOfType<InternetChecker>().ForceInternetCheckNow(instance.InternetCheckedForLeaderboardPopup);
                    }
                }
            }
        }

        private void InternetCheckedForLeaderboardPopup(bool connected)
        {
            if(connected)
            {
                // cacheOk and thisWeek are both false, so this always reaches the server and
                // ConvertToData does not write the result into the cache.
                RequestLeaderboard(RewardCheckLeaderCallback, false, false);
            }
        }

        /// <summary>
        /// The reward time is stamped before the rank lookup, so a player ranked past index 10 or
        /// missing from the list gets nothing and fails the gate again this week; a failed request
        /// stamps nothing, so a later check retries.
        /// </summary>
        private void RewardCheckLeaderCallback(bool success, List<LeaderboardData> group)
        {
            if (success)
            {
                SaveService.Instance.playerData.playerLastRewarded = DateTimeOffset.Now;
                // Stays -1 when the player's id is absent and then matches no case. Rank is the
                // zero-based list index set in ConvertToData, so case 0 is first place.
                int foundRank = -1;
                for(int i = 0; i < group.Count; i++)
                {
                    if(group[i].PlayerID == SaveService.Instance.playerData.playerId)
                    {
                        foundRank = group[i].Rank;
                    }
                }
                ItemData reward = null;
                // Each rank clones a named reward item and scales its base quantity, rounded to
                // the nearest int. Example: a base of 10 gives 15 at rank 3 and 25 at rank 6.
                switch(foundRank)
                {
                    case 0: //Gem
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGem"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 2);
                        break;
                    case 1: //Gem
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGem"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 1);
                        break;

                    case 2: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardLargeGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 2);
                        break;
                    case 3: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardLargeGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 1.5f);
                        break;
                    case 4: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardLargeGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 1);
                        break;

                    case 5: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 3);
                        break;
                    case 6: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 2.5f);
                        break;
                    case 7: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 2);
                        break;
                    case 8: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 1.5f);
                        break;
                    case 9: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardMediumGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 1);
                        break;

                    case 10: //Gold
                        reward = ItemData.GetClone(ItemService.GetItemByName("DailyRewardSmallGold"));
                        reward.itemQuantity = Mathf.RoundToInt(ItemService.GetQuantity(reward) * 3);
                        break;
                }
                if (reward != null)
                {
                    OpenBoxRewardPopup(reward, false);
                }

                //Force a search so user doesn't get rewarded again
                m_timer = 0f;
            }
        }

        private void OpenBoxRewardPopup(ItemData item, bool boxed)
        {
            BoxRewardPopup box = popupService.GetPopup<BoxRewardPopup>("BoxRewardPopup");
            box.Init(item, boxed);
            // Paired with the removal in CloseBoxRewardPopup, so repeated rewards on the shared
            // popup do not pile up handlers.
            box.ConfirmEvent += CloseBoxRewardPopup;

            m_popupService.OpenPopup(box);
        }

        private void CloseBoxRewardPopup()
        {
            BoxRewardPopup box = popupService.GetPopup<BoxRewardPopup>("BoxRewardPopup");
            box.ConfirmEvent -= CloseBoxRewardPopup;

            m_popupService.ClosePopup(box);
            Sony.SonyServices.FireInAppMessageTrigger("iam.dailygift.collected", null);
        }

        /// <summary>
        /// Gets the time remaining till the end of the week.
        /// </summary>
        /// <returns>The timespan till the end of week.</returns>
        public static TimeSpan TimeTillEndOfWeek ()
        {
            // The week ends at the next Sunday midnight. Example: on Friday at 18:00 this returns
            // about 1 day and 6 hours.
            return StartOfWeek(DateTimeOffset.Now, DayOfWeek.Sunday).AddDays(7) - DateTimeOffset.Now;
        }

        /// <summary>
        /// Help find a beginning of a week, that can be reused for different situations where Week associations are required.  Returns the nearest sunday
        /// </summary>
        /// <param name="dt">This date, which will determine the nearest Sunday.</param>
        /// <param name="startOfWeek">Start of week.</param>
        /// <returns>A DateTimeOffset to determine the beginning of the week.</returns>
        public static DateTimeOffset StartOfWeek(DateTimeOffset dt, DayOfWeek startOfWeek)
        {
            // Steps back 0 to 6 days to the latest startOfWeek day, because the two adjustments
            // bring diff into -6..0 for any start day. Example: a Wednesday (3) with a Sunday
            // start gives -3, +7 = 4, -7 = -3, so three days back; a Sunday with a Monday start
            // gives 1, -7 = -6. .Date then drops the time of day, giving midnight.
            int diff = startOfWeek - dt.DayOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            if(diff > 0)
            {
                diff -= 7;
            }
            return dt.AddDays(diff).Date;
        }

        /// <summary>
        /// Walks the cached board from the last index upward. Nothing counts until the player's
        /// row, matched by player id or Facebook id; if the new score beats that row, each row
        /// above with a lower score makes the result true. Example: A 500, B 300, player 200, C 100
        /// and a new 400 returns true because of B. With an empty cache it returns false and leaves
        /// m_forceCacheUpdate unchanged, and in every case the score is still sent to the server.
        /// </summary>
        public bool ReportNewHighScore(int score)
        {
            bool displayHighscorePopup = false;
            if(m_cacheData.Count > 0)
            {
                bool foundUs = false;
                int localScore = 0;
                for(int i = m_cacheData.Count-1; i >= 0; i--)
                {
                    //If the score lower then ours, keep a track of the change.
                    if(foundUs)
                    {
                        if(score > m_cacheData[i].Score)
                        {
                            displayHighscorePopup = true;
                        }
                    }
                    else //Find our current high score 
                    {
                        if(m_cacheData[i].PlayerID == SaveService.Instance.playerData.playerId || m_cacheData[i].FacebookID == SaveService.Instance.playerData.facebookId)
                        {
                            localScore = m_cacheData[i].Score;
                            if (score > localScore)
                            {
                                foundUs = true;
                            }
                        }
                    }
                }

                //If We have a higher score, force an update to leaderboard after the server answers
                m_forceCacheUpdate = foundUs;
            }

            serverDB.SetLeaderboardScore(HandleHiscoreCallback, SaveService.Instance.playerData.playerId, score, SaveService.Instance.playerData.facebookId, null, SaveService.Instance.playerData.playerLevel);
            return displayHighscorePopup;
        }

        private void HandleHiscoreCallback(bool success)
        {
            // Runs on the server reply whether or not it succeeded: a pending force makes the next
            // Update refetch, and the last-scored time that CheckForReward tests becomes now.
            if(m_forceCacheUpdate)
            {
                m_timer = 0f;
            }
            m_forceCacheUpdate = false;

            SaveService.Instance.playerData.playerLastScored = DateTimeOffset.Now;
        }

        public void RequestLeaderboard(Action<bool,List<LeaderboardData>> callback, bool thisWeek, bool cacheOk)
        {
            // Answers from the cache only when cacheOk and thisWeek are both true and the cache
            // was saved at or after this week's Sunday midnight. Otherwise it fetches now, or
            // queues the request behind the running fetch.
            if(!cacheOk || !thisWeek || m_lastCached < StartOfWeek(DateTimeOffset.Now, DayOfWeek.Sunday))
            {
                if (m_currentCallback == null)
                {
                    UpdateCacheRequest(callback, thisWeek);
                }
                else
                {
                    m_callbackQueue.Add(new CallbackQueue(callback, thisWeek));
                }
            }
            else if (callback != null)
            {
                callback(true, m_cacheData);
            }
        }

        /// <summary>
        /// One pending request, held in m_callbackQueue in arrival order until the running fetch
        /// finishes.
        /// </summary>
        private class CallbackQueue
        {
            public Action<bool, List<LeaderboardData>> Callback;
            public bool ThisWeek;

            public CallbackQueue(Action<bool, List<LeaderboardData>> callback, bool thisWeek)
            {
                Callback = callback;
                ThisWeek = thisWeek;
            }
        }

        /// <summary>
        /// Receives the server reply for every fetch. Rank is the element's index in the server
        /// list, and the player's own index, 0 when absent, drives the badge. The requester gets
        /// the converted list before a this-week result replaces and saves the cache; on failure it
        /// gets null.
        /// </summary>
        private void ConvertToData(bool success, List<LeaderboardElement> group)
        {
            if(success)
            {
                int foundRank = 0;
                List<LeaderboardData> convertedData = new List<LeaderboardData>();
                for(int i = 0; i < group.Count; i++)
                {
                    convertedData.Add(LeaderboardData.GetInstance(group[i].playerId, group[i].facebookId, i, group[i].playerName, group[i].score));
                    if(group[i].playerId == SaveService.Instance.playerData.playerId)
                    {
                        foundRank = i;
                    }
                }
                if(m_currentCallback != null)
                {
                    m_currentCallback(success, convertedData);
                }

                if(m_thisWeek)
                {
                    m_cacheData.Clear();
                    m_cacheData = new List<LeaderboardData>(convertedData);

                    SaveCache();

                    //Update badge values
                    if(PlayerPrefs.HasKey("LeaderBoardRank") && PlayerPrefs.GetInt("LeaderBoardRank") > foundRank)
                    {
                        PlayerPrefs.SetInt("ShouldBeBadged", 1);
                    }
                    else
                    {
                        PlayerPrefs.DeleteKey("ShouldBeBadged");
                    }
                }
            }
            else if(m_currentCallback != null)
            {
                m_currentCallback(success, null);
            }
            // Cleared before the next queued request starts, because UpdateCacheRequest sets a new
            // callback that clearing afterwards would wipe, making that fetch look idle.
            m_currentCallback = null;
            m_thisWeek = true;

            if(m_callbackQueue.Count > 0)
            {
                // The head entry is read before RemoveAt, so queued requests run first in, first
                // out.
                UpdateCacheRequest(m_callbackQueue[0].Callback, m_callbackQueue[0].ThisWeek);
                m_callbackQueue.RemoveAt(0);
            }
        }

        private void UpdateCacheRequest(Action<bool, List<LeaderboardData>> callback, bool thisWeek)
        {
            // Marks a fetch as running and restarts the refresh countdown before asking the server
            // for the player's board with every Facebook friend id.
            m_timer = PERIODIC_DELAY;
            m_thisWeek = thisWeek;
            m_currentCallback = callback;
            List<string> friends = null;

            friends = new List<string>(FbService.instance.Friends.Keys);

            serverDB.GetMyLeaderboard(ConvertToData, SaveService.Instance.playerData.playerId, thisWeek, friends, true);
        }

        private void LoadCache()
        {
            // Reads back Count entries by index and skips missing or empty strings, so the cache
            // can come back shorter than Count.
            m_cacheData.Clear();
            int count = PlayerPrefs.GetInt(PLAYER_PREF + "Count", 0);
            if(count > 0)
            {
                for(int i = 0; i < count; i++)
                {
                    string temp = PlayerPrefs.GetString(PLAYER_PREF + "Index" + i.ToString(), string.Empty);
                    if(!string.IsNullOrEmpty(temp))
                    {
                        LeaderboardData tempData = LeaderboardData.FromJson(temp);
                        m_cacheData.Add(LeaderboardData.GetClone(tempData));
                    }
                }
            }
        }

        private void SaveCache()
        {
            int showTop = m_cacheData.Count;
            // m_lastCached is what RequestLeaderboard compares to the week start. Keys above a
            // new, smaller count stay in PlayerPrefs, but LoadCache never reads past Count.
            m_lastCached = DateTimeOffset.Now;

            PlayerPrefs.SetInt(PLAYER_PREF + "Count", showTop);
            if(showTop > 0)
            {
                for(int i = 0; i < showTop; i++)
                {
                    string temp = LeaderboardData.ToJson(m_cacheData[i]);
                    PlayerPrefs.SetString(PLAYER_PREF + "Index" + i.ToString(), temp);
                }
            }
        }

        /// <summary>
        /// Empty sink for timer refreshes: a non-null callback is what marks the fetch as running.
        /// </summary>
        private void PlaceholderCallback(bool success, List<LeaderboardData> list)
        {
            
        }
    }
}
