/*
 * Shows a friend mailbox popup that lists incoming Facebook app requests as rows the player can
 * accept. When the intro starts, the age checks choose which button and detail text appear, and an
 * over-age, logged-in player triggers a fetch. Its callback, HandleReceivedAppRequests, parses
 * entries into m_mailDatas and passes them to DisplayMail, which shows either the empty panel or
 * rows built by CreateMailItems and Fill. Each row's MailAccepted event returns to
 * HandleMailAccepted, which grants or returns a heart, deletes the request and redraws.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using QuameVio.Facebook;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Social
{
    public class InboxPopup : ClosePopup
    {
        /// <summary>
        /// Counts the shown rows whose type is SentLife. CreateMailItems resets it to 0, Fill
        /// increments it, and accepting a sent life decrements it. Because it is static, every
        /// popup instance shares it.
        /// </summary>
        public static int HeartsInMailbox = 0;

        [SerializeField]
        private Button m_sendAllButton;

        [SerializeField]
        private Transform m_noMessagesParent;

        [SerializeField]
        private Transform m_messagesParent;

        [SerializeField]
        private MailItem m_mailItemPrefab;

        [SerializeField]
        private Transform m_mailGrid;

        [SerializeField]
        private AudioClip m_heartSFX;

        [SerializeField]
        private FacebookButton m_facebookButton;

        [SerializeField]
        private Text m_details;

        [SerializeField]
        private Text m_detailsCoppa;

        private event Action<string> m_mailClicked;

        /// <summary>
        /// Expects a single listener. A second add is logged as an error but is still subscribed,
        /// so both handlers would run.
        /// </summary>
        public event Action<string> MailClicked
        {
            add
            {
                if (m_mailClicked != null)
                {
                    LogIt.Error(this, "Adding another listener to MailClicked");
                }

                m_mailClicked += value;
            }
            remove
            {
                m_mailClicked -= value;
            }
        }

        private event Action m_sendLivesClicked;

        public event Action SendLivesClicked
        {
            add
            {
                if (m_sendLivesClicked != null)
                {
                    LogIt.Error(this, "Adding another listener to SendLivesClicked");
                }

                m_sendLivesClicked += value;
            }
            remove
            {
                m_sendLivesClicked -= value;
            }
        }

        /// <summary>
        /// Parsed mail from the last fetch. HandleMailAccepted searches it and edits it in place,
        /// and it stays null until the first fetch callback without an error.
        /// </summary>
        private List<MailData> m_mailDatas;

        /// <summary>
        /// Row components currently parented under m_mailGrid, in creation order. CreateMailItems
        /// compares their count with the mail count to decide how many rows to add or remove.
        /// </summary>
        private List<MailItem> m_mailItems;

        /// <summary>
        /// Friend ids that already have a row, used to keep each friend to at most one row.
        /// ClearAllMessages replaces it with an empty list.
        /// </summary>
        private List<string> m_mailFromFriendIds;

        /// <summary>
        /// The friend-id list is created before any DisplayMail path can reach CreateMailItems. The
        /// login handler attached here is detached in OnOutroEnd, so each open is paired with a
        /// close.
        /// </summary>
        protected override void OnIntroStart()
        {
            m_mailFromFriendIds = new List<string>();
            m_sendAllButton.gameObject.SetActive(FbService.instance.IsLoggedIn);
            FbService.instance.LoginSuccessEvent += HandleLoginSuccess;

            base.OnIntroStart();

            m_facebookButton.ResetButton();

            // The two age checks are separate. When neither is true, the Facebook button stays
            // visible, the under-age details are shown and no mail is fetched.
            if (CoppaCompliance.IsUnderAge)
            {
                m_facebookButton.gameObject.SetActive(false);
            }
            else
            {
                m_facebookButton.gameObject.SetActive(true);
            }

            if (CoppaCompliance.IsOverAge)
            {
                HideFacebookButtonIfLoggedIn();
                m_details.gameObject.SetActive(true);
                m_detailsCoppa.gameObject.SetActive(false);

                if (FbService.instance.IsLoggedIn)
                {
                    FbService.instance.GetAppRequests(HandleReceivedAppRequests);
                }
                else
                {
                    DisplayMail(null);
                    m_facebookButton.IsActive = true;
                }
            }
            else
            {
                m_details.gameObject.SetActive(false);
                m_detailsCoppa.gameObject.SetActive(true);
                DisplayMail(null);
            }
        }

        protected override void OnOutroStart()
        {
            m_facebookButton.IsActive = false;
            base.OnOutroStart();
        }

        /// <summary>
        /// Detaches the login handler and destroys every row. m_mailDatas is left as is until the
        /// next fetch clears it.
        /// </summary>
        protected override void OnOutroEnd()
        {
            FbService.instance.LoginSuccessEvent -= HandleLoginSuccess;
            ClearAllMessages();

            if (m_mailItems != null)
            {
                m_mailItems.Clear();
            }

            base.OnOutroEnd();
        }

        public void DisplayMail(MailData[] mails)
        {
            if (mails == null || mails.Length <= 0)
            {
                DisplayNoMessages();
            }
            else
            {
                DisplayMessages(mails);
            }
        }

        public void RequestToSendLives()
        {
            if (m_sendLivesClicked == null)
            {
                LogIt.Error(this, "Want to send lives but no one is listening");
            }
            else
            {
                m_sendLivesClicked();
            }
        }

        /// <summary>
        /// Runs after a login from inside the popup: shows send-all, hides the Facebook button,
        /// clears the rows and forces the popup closed. DisplayMessages(null) switches panels and
        /// then returns at its empty-input check without building any rows.
        /// </summary>
        private void HandleLoginSuccess()
        {
            m_sendAllButton.gameObject.SetActive(true);
            HideFacebookButtonIfLoggedIn();
            DisplayMessages(null);
            DispatchForcedCloseEvent();
        }

        /// <summary>
        /// Rows are destroyed and m_mailItems is emptied first, so on this path CreateMailItems
        /// always builds from zero rows. The panels are switched before the empty check, so an
        /// empty call leaves the messages panel showing with no rows.
        /// </summary>
        private void DisplayMessages(MailData[] mails)
        {
            ClearAllMessages();
            if (m_mailItems != null)
            {
                m_mailItems.Clear();
            }

            m_noMessagesParent.gameObject.SetActive(false);
            m_messagesParent.gameObject.SetActive(true);

            if (mails == null || mails.Length <= 0)
            {
                LogIt.Error("MailboxPopup", "DisplayMessages needs mail to display");
                return;
            }

            CreateMailItems(mails);
        }

        private void HideFacebookButtonIfLoggedIn()
        {
            if (FbService.instance.IsLoggedIn)
            {
                m_facebookButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Copies each display field from the data to the row and counts SentLife rows into
        /// HeartsInMailbox, so the counter covers only rows that were actually created.
        /// </summary>
        private void Fill(MailData mailData, MailItem mailItem)
        {
            LogIt.Garth(this, "Filling mailItem. friendName: " + mailData.friendName + ", profilePic: " + mailData.profilePic +
                                ", friendUserId: " + mailData.friendUserId);
            mailItem.mailId = mailData.mailId;
            mailItem.mailType = mailData.mailType;
            mailItem.profilePic = mailData.profilePic;
            mailItem.friendUserId = mailData.friendUserId;
            mailItem.mailMessageType = mailData.mailMessageType;
            mailItem.friendName = mailData.friendName;

            if (mailItem.mailMessageType == FbService.MessageType.SentLife)
            {
                HeartsInMailbox++;
            }
        }

        /// <summary>
        /// Matches the row count to the mail count. Extra rows are taken off the end, unsubscribed
        /// and destroyed, and missing rows are created only for friends who have no row yet.
        /// </summary>
        private void CreateMailItems(MailData[] mails)
        {
            HeartsInMailbox = 0;
            if (m_mailItems == null)
            {
                m_mailItems = new List<MailItem>();
            }

            int mailLength = mails.Length;
            if (m_mailItems.Count > mailLength)
            {
                int removeCount = m_mailItems.Count - mailLength;
                // Each pass takes the current last row, so removeCount rows come off the tail. The
                // handler is detached before the row is destroyed.
                for (int i = 0; i < removeCount; ++i)
                {
                    MailItem mailItem = m_mailItems[m_mailItems.Count - 1];
                    mailItem.MailAccepted -= HandleMailAccepted;

                    m_mailItems.RemoveAt(m_mailItems.Count - 1);
                    GameObject.Destroy(mailItem.gameObject);
                }
            }
            else if (m_mailItems.Count < mailLength)
            {
                int addCount = mailLength - m_mailItems.Count;
                for (int i = 0; i < addCount; ++i)
                {
                    // A friend already in m_mailFromFriendIds gets no second row. For example, two
                    // requests from the same friend produce one row, filled from the first of
                    // them.
                    if (!m_mailFromFriendIds.Contains(mails[i].friendUserId))
                    {
                        MailItem newMailItem = UnityEngine.Object.Instantiate(m_mailItemPrefab, m_mailGrid.transform);
                        // Removing the handler before adding it leaves exactly one subscription on
                        // the new row.
                        newMailItem.MailAccepted -= HandleMailAccepted;
                        newMailItem.MailAccepted += HandleMailAccepted;
                        newMailItem.transform.localScale = Vector3.one;
                        newMailItem.transform.localPosition = Vector3.zero;

                        m_mailFromFriendIds.Add(mails[i].friendUserId);
                        m_mailItems.Add(newMailItem);
                        Fill(mails[i], newMailItem);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a SaveService in the scene and its playerData; if either is missing, it logs an
        /// error and forces the popup closed. It then acts on the first m_mailDatas entry with this
        /// mailId, deletes the request through FbService, redraws from the updated list and
        /// returns. If no entry matches, it only logs.
        /// </summary>
        private void HandleMailAccepted(string mailId)
        {
            var save = UnityEngine.Object.FindObjectOfType<SaveService>();
            if (save == null)
            {
                LogIt.Error(this, "Cannot accept mail with a null saveService.");
                DispatchForcedCloseEvent();
                return;
            }

            var playerData = save.playerData;
            if (playerData == null)
            {
                LogIt.Error(this, "Cannot accept mail with a null playerData.");
                DispatchForcedCloseEvent();
                return;
            }

            for (int i = 0; i < m_mailDatas.Count; ++i)
            {
                if (m_mailDatas[i].mailId != mailId)
                {
                    continue;
                }

                LogIt.Garth(this, "Found MailId " + mailId + ". We see it is type " + m_mailDatas[i].mailMessageType);
                // A received life plays the sound, logs the currency event, adds one heart and
                // lowers HeartsInMailbox.
                if (m_mailDatas[i].mailMessageType == FbService.MessageType.SentLife)
                {
                    PlayHeartSfx();
                    Sony.Analytics.CurrencyEvent(CurrencyTypeEnum.HEARTS, Sony.CurrencyEffectorEnum.FACEBOOK_FRIEND, 1);

                    playerData.hearts++;
                    HeartsInMailbox--;

                    List<string> ids = new List<string>();
                    ids.Add(m_mailDatas[i].friendUserId);

                    LogIt.Warn(this, "Morgan probably wants to make a DeltaDNA call here.");

                    // MailData is a struct, so the list indexer returns a copy, and the changed
                    // copy must be written back for the new type to stick. On its next accept, the
                    // redrawn entry is handled as a life request from that friend.
                    MailData mailData = m_mailDatas[i];
                    mailData.mailMessageType = FbService.MessageType.RequestLife;
                    m_mailDatas[i] = mailData;
                }
                else if (m_mailDatas[i].mailMessageType == FbService.MessageType.RequestLife)
                {
                    // A request from the friend sends one heart to that friend with localized
                    // texts, notifies the push service, and removes the entry so it is not
                    // redrawn.
                    LogIt.Garth(this, "Player was sent a life request.");
                    List<string> ids = new List<string>();
                    ids.Add(m_mailDatas[i].friendUserId);

                    string lifeName = Localization.GetText("Fb_HeartName");
                    string invitationText = Localization.GetText("Fb_SendLives");

                    FbService.instance.SendHeartsToListOfFriends(ids, HandleHeartsSendToFriends,
                        lifeName, invitationText);

                    SwrveTransactionalPush.Instance.SentHeart(ids, FbService.instance.UserID);

                    m_mailDatas.RemoveAt(i);
                }
                else
                {
                    LogIt.Error("MailboxModel", "Mailtype not found for this message. Type :" + m_mailDatas[i].mailType);
                }

                // Runs for every branch, including an unknown type, so a matched request is always
                // deleted.
                FbService.instance.DeleteMessageId(mailId, HandleDeleteMessageCallback);
                DisplayMail(m_mailDatas.ToArray());
                return;
            }

            LogIt.Error(this, "Unable to find mailId " + mailId);
        }

        private void PlayHeartSfx()
        {
            if (m_heartSFX == null)
            {
                LogIt.Warn(this, "null m_heartSFX");
            }
            else
            {
                AudioManager.instance.PlaySoundEffect(m_heartSFX);
            }
        }

        private void HandleDeleteMessageCallback(IGraphResult result)
        {
            Debug.Log("HandleDeleteMessageCallback got result " + result.RawResult);
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Error deleting message. Got error " + result.Error);
            }
        }

        private void HandleHeartsSendToFriends(IAppRequestResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                LogIt.Error("MailboxModel", "HandleHeartsSentToFriends got " + result.Error);
            }
        }

        /// <summary>
        /// Rebuilds m_mailDatas from the response. An error returns before anything is cleared, so
        /// the display stays as it was. An entry is kept only if it is a dictionary whose from
        /// dictionary has an id that passes CanSendLifeToFriend and that also has a data field.
        /// </summary>
        private void HandleReceivedAppRequests(IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                LogIt.Error("MailboxModel", "HandleReceivedAppRequests received error " + result.Error);
                return;
            }

            LogIt.Garth(this, "Got app request result " + result.RawResult);
            List<object> data = result.ResultDictionary["data"] as List<object>;

            if (m_mailDatas == null)
            {
                m_mailDatas = new List<MailData>();
            }
            // The list is cleared rather than replaced, so a null data list still ends in an empty
            // mailbox below.
            m_mailDatas.Clear();

            if (data == null)
            {
                LogIt.Garth(this, "received null data from facebook.");
            }
            else
            {
                LogIt.Garth(this, "data has Count " + data.Count);
                for (int i = 0; i < data.Count; ++i)
                {
                    Dictionary<string, object> mailDictionary = data[i] as Dictionary<string, object>;
                    if (mailDictionary != null)
                    {
                        Dictionary<string, object> from = mailDictionary["from"] as Dictionary<string, object>;
                        if (from != null)
                        {
                            if (FbService.instance.CanSendLifeToFriend(from["id"] as string))
                            {
                                MailData mailData = new MailData()
                                {
                                    friendName = from["name"] as string,
                                    friendUserId = from["id"] as string,
                                    mailId = mailDictionary["id"] as string,
                                    mailType = mailDictionary["message"] as string
                                };

                                string messageType;
                                // The data field must name a MessageType member for Enum.Parse to
                                // succeed. An entry without the field is never added.
                                if (Facebook.Unity.Utilities.TryGetValue(mailDictionary, "data", out messageType))
                                {
                                    try
                                    {
                                        mailData.mailMessageType = (FbService.MessageType)Enum.Parse(typeof(FbService.MessageType), messageType);
                                    }
                                    catch
                                    {
                                        // A value that does not parse gets its request deleted on
                                        // the server with no callback, and the entry is skipped,
                                        // so it never shows.
                                        if (mailData.mailType == "Ask your friends for lives")
                                        {
                                            mailData.mailMessageType = FbService.MessageType.RequestLife;
                                        }
                                        else
                                        {
                                            mailData.mailMessageType = FbService.MessageType.SentLife;
                                        }
                                        FbService.instance.DeleteMessageId(mailData.mailId, null);
                                        continue;
                                    }

                                    m_mailDatas.Add(mailData);
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log("Got " + m_mailDatas.Count + " mailDatas.");
            DisplayMail(m_mailDatas.ToArray());
        }

        /// <summary>
        /// Collects the grid's children before destroying any of them, so the hierarchy is not
        /// changed while it is being enumerated. Resetting the friend-id list lets the next build
        /// show every friend again.
        /// </summary>
        private void ClearAllMessages()
        {
            List<Transform> transformsToDestroy = new List<Transform>();
            if (m_mailGrid != null)
            {
                foreach (Transform child in m_mailGrid.transform)
                {
                    transformsToDestroy.Add(child);
                }
            }
            foreach(Transform child in transformsToDestroy)
            {
                Destroy(child.gameObject);
            }
            transformsToDestroy.Clear();
            m_mailFromFriendIds = new List<string>();
        }

        private void DisplayNoMessages()
        {
            m_noMessagesParent.gameObject.SetActive(true);
            m_messagesParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts one picture on every row for that friend. The sprite is created on the first match
        /// and then shared, so no sprite is made when no row matches. m_mailItems must already
        /// exist.
        /// </summary>
        internal void DisplayProfilePic(string fbUserId, Texture2D fbProfilePic)
        {
            Sprite fbSprite = null;
            for (int i = 0; i < m_mailItems.Count; ++i)
            {
                if (m_mailItems[i].friendUserId == fbUserId)
                {
                    if (fbSprite == null)
                    {
                        Rect texturePossition = new Rect(0, 0, fbProfilePic.width, fbProfilePic.height);
                        fbSprite = Sprite.Create(fbProfilePic, texturePossition, texturePossition.center);
                    }
                    m_mailItems[i].profilePic = fbSprite;
                }
            }
        }
    }

    /// <summary>
    /// A value type, so copies taken from lists or arrays are independent. This is why
    /// HandleMailAccepted writes its edits back by index.
    /// </summary>
    public struct MailData
    {
        public string mailType;
        public Sprite profilePic;
        public string friendUserId { get; internal set; }
        public string mailId;
        public string friendName;
        public FbService.MessageType mailMessageType;
    }
}
