/*
 * Shows the weekly leaderboard popup with a fixed number of rows, a countdown to the week's end,
 * and a share or connect button depending on age and login. Start creates the rows and calls Init,
 * which asks BaseLeaderboardService for the listing. UpdateListing fills the rows, scrolls to the
 * player, animates a rank climb and sends push notices to neighbouring players. It then stores the
 * rank and row order in PlayerPrefs for the next call to compare against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QuameVio.BubbleShooter;
using UnityEngine;
namespace QuameVio.Emoji
{
    public class LeaderBoardPopup : ClosePopup
    {
        [SerializeField]
        private LeaderBoardItem m_itemPrefab = null;
        [SerializeField]
        private Transform m_slotContainer = null;
        [SerializeField]
        private Transform m_shareButton = null;
        [SerializeField]
        private UnityEngine.UI.Scrollbar m_scrollbar = null;
        [SerializeField]
        private FacebookButton m_connectButton = null;
        [SerializeField]
        private int m_leaderCount = 10;
        [SerializeField]
        private PacPopTextWithFieldLocalizer m_countdownText = null;
        List<LeaderBoardItem> m_slotItems = new List<LeaderBoardItem>();
        private void Start()
        {
            //instantiate needed items
            if (m_itemPrefab != null)
            {
                for (int i = 0; i < m_leaderCount; ++i)
                {
                    m_slotItems.Add(Instantiate(m_itemPrefab));
                    m_slotItems[i].transform.SetParent(m_slotContainer);
                    m_slotItems[i].transform.localScale = Vector3.one;
                    // Rows show made-up values until the listing arrives, with the fifth row
                    // highlighted as the player.
                    m_slotItems[i].Init(i + 1, 151345 * i, "have a name", i == 4);
                }
            }
            ReAlignItems();
            Init();
        }
        private void FixedUpdate()
        {
            if (isOn)
            {
                this.UpdateTimeRemaining(BaseLeaderboardService.TimeTillEndOfWeek());
            }
        }
        protected override void OnIntroStart()
        {
            m_connectButton.ResetButton();

            // The age checks are separate. When neither holds, the connect button stays visible
            // and the share button is hidden.
            if (CoppaCompliance.IsUnderAge)
            {
                m_connectButton.gameObject.SetActive(false);
            }
            else
            {
                m_connectButton.gameObject.SetActive(true);
            }

            if (CoppaCompliance.IsOverAge)
            {
                if (FbService.instance.IsLoggedIn)
                {
                    m_shareButton.gameObject.SetActive(true);
                    m_connectButton.gameObject.SetActive(false);
                    m_connectButton.IsActive = false;
                }
                else
                {
                    m_shareButton.gameObject.SetActive(false);
                    m_connectButton.gameObject.SetActive(true);
                    m_connectButton.IsActive = true;
                }
            }
            else
            {
                m_shareButton.gameObject.SetActive(false);
            }

            base.OnIntroStart();
        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();
        }

        protected override void OnCloseClicked()
        {
            m_connectButton.IsActive = false;
            base.OnCloseClicked();
        }

        public void Init()
        {
            this.UpdateTimeRemaining(BaseLeaderboardService.TimeTillEndOfWeek());
            BaseLeaderboardService.instance.RequestLeaderboard(this.UpdateListing, true, true);
        }
        /// <summary>
        /// Ignores a failed request, a null group and a popup with no rows. The group is copied
        /// before padding, so the caller's list is not changed. Padding adds empty entries with
        /// score 0 until there are m_leaderCount, so every index below is valid.
        /// </summary>
        private void UpdateListing(bool success, List<LeaderboardData> group)
        {
            if (!success || group == null || m_slotItems.Count == 0) return;
            group = new List<LeaderboardData>(group);
            while (group.Count < m_leaderCount) group.Add(LeaderboardData.GetInstance(string.Empty, string.Empty, group.Count, string.Empty, 0));
            bool needsAnimation = false;
            // Zero-based index of the player's row. It stays 0 when the player's id is absent from
            // the listing.
            int playerRank = 0;
            Vector3[] itemPos = new Vector3[m_leaderCount];
            //force an update
            PlayerPrefs.DeleteKey("ShouldBeBadged");
            if (success && m_itemPrefab != null)
            {
                for (int i = 0; i < m_leaderCount; ++i)
                {
                    m_slotItems[i].Init(i + 1, group[i].Score, group[i].Name, group[i].PlayerID == SaveService.Instance.playerData.playerId);
                    itemPos[i] = m_slotItems[i].startingPos;
                    // A picture and a name are requested only for rows whose id is neither empty
                    // nor the text "null", and only while logged in; the callbacks fill the row
                    // later. Other rows get the placeholder icon and an empty name.
                    if (!string.IsNullOrEmpty(group[i].FacebookID))
                    {
                        if (group[i].FacebookID != "null" && FbService.instance.IsLoggedIn)
                        {
                            FbService.instance.GetProfilePicture(group[i].FacebookID, m_slotItems[i].SetIcon);
                            FbService.instance.GetFirstLastName(group[i].FacebookID, m_slotItems[i].SetName);
                        }
                        else
                        {
                            m_slotItems[i].SetIcon(string.Empty, null);
                            m_slotItems[i].SetName(string.Empty, string.Empty);
                        }
                    }
                    else
                    {
                        m_slotItems[i].SetIcon(string.Empty, null);
                        m_slotItems[i].SetName(string.Empty, string.Empty);
                    }
                    if (group[i].PlayerID == SaveService.Instance.playerData.playerId)
                    {
                        playerRank = i;
                    }
                }
            }
            // Sets the scroll position from the rank. With 10 rows, rank 0 gives 1.0 and rank 4
            // gives 0.6.
            StartCoroutine(SetScroll((float)(m_leaderCount - playerRank) / (float)m_leaderCount));
            // Animates only when the stored rank is larger than the new one, meaning the player
            // climbed. Less than seven days must also have passed since StartOfWeek of the
            // player's last score date, with Sunday as the week start.
            if (PlayerPrefs.HasKey("LeaderBoardRank") && PlayerPrefs.GetInt("LeaderBoardRank") > playerRank)
            {
                needsAnimation = (DateTimeOffset.Now - BaseLeaderboardService.StartOfWeek(SaveService.Instance.playerData.playerLastScored, DayOfWeek.Sunday)).CompareTo(new TimeSpan(7, 0, 0, 0)) < 0; ;
            }
            ReAlignItems();
            if (needsAnimation)
            {
                // Puts each row at the position of the slot its player held last time, found from
                // the stored LeaderBoardPlayer ids, so the rows can then slide to their new slots.
                for (int i = 0; i < m_leaderCount; ++i)
                {
                    int index = 0;
                    //look for the index
                    for (int j = 0; j < m_leaderCount; ++j)
                    {
                        if (group[i].PlayerID == PlayerPrefs.GetString("LeaderBoardPlayer" + j))
                        {
                            index = j;
                        }
                    }
                    //if nothing found, index will be left 0; (1st place item moves)
                    //align items
                    m_slotItems[i].transform.position = itemPos[index];
                }
                // Each row tweens back to its startingPos after a one-second delay, and each
                // finished tween realigns all rows. The duration uses the rank still stored from
                // last time and grows by 0.1 s per place climbed; for example, moving from rank 5
                // to 2 takes 0.7 s.
                for (int i = 0; i < m_leaderCount; ++i)
                {
                    if (group[i].PlayerID == SaveService.Instance.playerData.playerId)
                    {
                        m_slotItems[i].KickOffAnimation();
                    }
                    //move!
                    m_slotItems[i].transform.DOMove(m_slotItems[i].startingPos, 0.4f + (.1f * (PlayerPrefs.GetInt("LeaderBoardRank") - playerRank))).SetDelay(1f).OnComplete(ReAlignItems);
                }
            }
            // Push notices go out only when logged in and the rank differs from the stored one;
            // with no stored rank, the default equals playerRank, so nothing is sent. Rank 0
            // notifies index 1 that the lead was taken, and any rank but the last notifies the row
            // just below. Any rank above 0 notifies the row just above. An empty id still makes
            // the call, with an empty list.
            if (FbService.instance.IsLoggedIn
                && PlayerPrefs.GetInt("LeaderBoardRank", playerRank) != playerRank)
            {
                if (playerRank == 0)
                {
                    List<string> ids = new List<string>();
                    if (!string.IsNullOrEmpty(group[1].FacebookID))
                    {
                        ids.Add(group[1].FacebookID);
                    }
                    SwrveTransactionalPush.Instance.LeaderboardTookLead(ids, FbService.instance.UserID);
                }
                if (playerRank < group.Count - 1)
                {
                    List<string> ids = new List<string>();
                    if (!string.IsNullOrEmpty(group[playerRank + 1].FacebookID))
                    {
                        ids.Add(group[playerRank + 1].FacebookID);
                    }
                    SwrveTransactionalPush.Instance.LeaderboardPassed(ids, FbService.instance.UserID);
                }
                if (playerRank > 0)
                {
                    List<string> ids = new List<string>();
                    if (!string.IsNullOrEmpty(group[playerRank - 1].FacebookID))
                    {
                        ids.Add(group[playerRank - 1].FacebookID);
                    }
                    SwrveTransactionalPush.Instance.LeaderboardCatchingUp(ids, FbService.instance.UserID);
                }
            }
            //set ranking for next time
            PlayerPrefs.SetInt("LeaderBoardRank", playerRank);

            // Saves the player id of every slot so the next listing can tell where each player
            // was.
            for (int i = 0; i < m_leaderCount; ++i)
            {
                PlayerPrefs.SetString("LeaderBoardPlayer" + i, group[i].PlayerID);
            }
            this.UpdateTimeRemaining(BaseLeaderboardService.TimeTillEndOfWeek());
        }
        public IEnumerator SetScroll(float value)
        {
            //must wait for the scroll group to update everything before going back to where everything is.
            yield return null;

            m_scrollbar.value = value;
        }
        /// <summary>
        /// Uses a fixed layout: slot i sits at x 450 and y -80 minus 165 per slot, so slot 2 is at
        /// -410. m_slotItems must hold at least m_leaderCount rows.
        /// </summary>
        public void ReAlignItems()
        {
            for (int i = 0; i < m_leaderCount; ++i)
            {
                m_slotItems[i].transform.localPosition = new Vector3(450f, -80 - (i * 165), 0);
                m_slotItems[i].SlideStopAnimation();
            }
        }
        /// <summary>
        /// Picks the two largest units that apply. For example, 2 days 5 hours shows "2d 5h", 3
        /// hours 20 minutes shows "3h 20m", and anything under an hour shows minutes and seconds.
        /// </summary>
        public void UpdateTimeRemaining(TimeSpan remaining)
        {
            if (remaining.Days > 0)
            {
                m_countdownText.fields[0] = remaining.Days + "d " + remaining.Hours + "h";
            }
            else if (remaining.Hours > 0)
            {
                m_countdownText.fields[0] = remaining.Hours + "h " + remaining.Minutes + "m";
            }
            else
            {
                m_countdownText.fields[0] = remaining.Minutes + "m " + remaining.Seconds + "s";
            }
            m_countdownText.PushRefresh();
        }
        /// <summary>
        /// Needs a NativeShare object in the scene. It shares a screenshot with empty text and logs
        /// an analytics event.
        /// </summary>
        public void FacebookShareClicked()
        {
            NativeShare ns = FindObjectOfType<NativeShare>();
            ns.ShareScreenshotWithText(string.Empty);
            Sony.Analytics.BasicEvent("leaderboard_share_clicked");
        }
    }
}
