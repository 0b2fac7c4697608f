/*
 * Popup that lets the player pick friends and send them lives. On intro start it builds one
 * SendLivesItem for each friend in FbService.instance.Friends that CanSendLifeToFriend allows.
 * Each item's toggle reports back through HandleToggleEvent, which keeps the list of ids to send
 * to. The select-all toggle switches every item, and each item then reports through that same
 * handler. ToggleSendButtonState matches the send button and its two graphics to whether the list
 * is empty. Pressing send passes the list to FbService, the request callback force-closes the
 * popup, and the outro end unhooks and destroys every created item.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.Social;

namespace QuameVio.Emoji
{
    public class SendLifeToFriendPopup : ClosePopup
    {
        [SerializeField]
        Transform m_sendLivesParent;

        [SerializeField]
        SendLivesItem m_sendLivesItemPrefab;

        [SerializeField]
        Transform m_sendLivesGrid;

        [SerializeField]
        Transform m_noFriendsParent;

        [SerializeField]
        Toggle m_selectAllToggle;

        [SerializeField]
        Button m_sendLivesButton;

        [SerializeField]
        GameObject m_sendLivesGraphic_enabled;

        [SerializeField]
        GameObject m_sendLivesGraphic_disabled;

        [SerializeField]
        AudioClip m_sendSfx;

        /// <summary>
        /// Items spawned during the current showing; rebuilt on each intro start and destroyed on
        /// outro end.
        /// </summary>
        List<SendLivesItem> createdItems;
        
        List<string> m_facebookIds;

        /// <summary>
        /// Friend ids currently selected to receive lives; HandleToggleEvent keeps duplicates out
        /// of it.
        /// </summary>
        List<string> m_sendHeartsToFriendsList;


        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            // Both lists are created fresh on each intro start, so selections from an earlier
            // showing do not carry over.
            m_sendHeartsToFriendsList = new List<string>();

            createdItems = new List<SendLivesItem>();
            Dictionary<string, string> friends = FbService.instance.Friends;

            if(m_selectAllToggle)
            {
                // This reset happens before the select-all listener is added below, so it does not
                // run the select-all handler.
                m_selectAllToggle.isOn = false;
            }

            if (friends != null && friends.Count > 0)
            {
                m_noFriendsParent.gameObject.SetActive(false);
                // The send button starts interactable whenever friends exist, even before any is
                // selected or if none passes the filter below; the first toggle event recalculates
                // it.
                m_sendLivesButton.interactable = true;
                m_selectAllToggle.interactable = true;
                m_selectAllToggle.onValueChanged.AddListener(HandleSelectAllToggleEvent);

                foreach (KeyValuePair<string, string> kvp in friends)
                {
                    if (FbService.instance.CanSendLifeToFriend(kvp.Key))
                    {
                       CreateSendLifeItem(kvp.Key, kvp.Value);
                    }
                }
            }
            else
            {
                m_noFriendsParent.gameObject.SetActive(true);
                m_selectAllToggle.interactable = false;
                m_sendLivesButton.interactable = false;
            }
        }

        protected override void OnOutroEnd()
        {
            
            // Removes the select-all listener added at intro start; it also runs when no friends
            // existed and nothing was added.
            m_selectAllToggle.onValueChanged.RemoveAllListeners();    
            
            // clean up 
            for (int i = 0; i < createdItems.Count; i++)
            {
                // Unhooking before destroying keeps a dying item's toggle from reaching this
                // popup.
                createdItems[i].ToggleEvent -= HandleToggleEvent;
                Destroy(createdItems[i].gameObject);
            }

            base.OnOutroEnd();
        }

        public void HandleSendLivesButtonClick()
        {
            LogIt.Garth(this, "Detected a HandleSendLivesButtonClick");
            
            // When nothing is selected the press does nothing.
            if(m_sendHeartsToFriendsList.Count > 0)
            {
                PlaySendSfx();
                string sharedMessage = Localization.GetText("sendHeartMessage");
                string sharedTitle = Localization.GetText("Fb_SendLives");

                LogIt.Garth(this, "Sending hearts through FbService now.");
                // HandleHeartsSendToFriends runs once FbService reports the request result; the
                // same list and the player's user id are also passed to SentHeart.
                FbService.instance.SendHeartsToListOfFriends(m_sendHeartsToFriendsList, HandleHeartsSendToFriends, sharedMessage, sharedTitle);
                SwrveTransactionalPush.Instance.SentHeart(m_sendHeartsToFriendsList, FbService.instance.UserID);
            }
            else
            {
                LogIt.Garth(this, "Taking no action because there are no hearts to send.");
            }
            
          
        }

        void PlaySendSfx()
        {
            if (m_sendSfx == null)
            {
                LogIt.Warn(this, "SendLifeToFriendPopup does not have a m_sendSfx to play.");
            }
            else
            {
                AudioManager.instance.PlaySoundEffect(m_sendSfx);
            }
        }

        void CreateSendLifeItem(string fbId, string fbName)
        {
            SendLivesItem createdItem = Instantiate(m_sendLivesItemPrefab, m_sendLivesGrid.transform);
            createdItem.transform.localScale = Vector3.one;
            createdItem.transform.localPosition = Vector3.zero;
            

            // Removing first keeps the handler subscribed only once, even if this item already had
            // it.
            createdItem.ToggleEvent -= HandleToggleEvent;
            createdItem.ToggleEvent += HandleToggleEvent;
            createdItem.UpdatePlayerInfo(fbId, fbName);
            
            createdItems.Add(createdItem);
        }

        void HandleToggleEvent(bool isActive, string fbId)
        {
            if(string.IsNullOrEmpty(fbId))
            {
                LogIt.Error(this, "Missing fbId");
                return;
            }
            LogIt.Garth(this, "Received toggle event from fbId " + fbId);
            
            if(isActive)
            {
                // This check stops an id from being added twice, for example when ActivateItem
                // both switches the toggle on and invokes its change event.
                if(!m_sendHeartsToFriendsList.Contains(fbId))
                {
                    m_sendHeartsToFriendsList.Add(fbId);
                }
            }
            else
            {
                m_sendHeartsToFriendsList.Remove(fbId);
            }

            ToggleSendButtonState();
        }

        void HandleSelectAllToggleEvent(bool isActive)
        {
            if(isActive)
            {
                // Each item's change event reaches HandleToggleEvent, so the selection list is
                // updated through that handler rather than here.
                for(int i = 0; i < createdItems.Count; ++i)
                {
                    createdItems[i].ActivateItem();
                }
            }
            else
            {
                for (int i = 0; i < createdItems.Count; ++i)
                {
                    createdItems[i].DisableItem();
                }
            }

            ToggleSendButtonState();
        }

        void ToggleSendButtonState()
        {
            LogIt.Garth(this, "ToggleSendButtonState sees " + m_sendHeartsToFriendsList.Count + " friends will be getting hearts if we send now.");

            if(m_sendHeartsToFriendsList.Count > 0)
            {
                m_sendLivesButton.interactable = true;

                if (m_sendLivesGraphic_enabled == null)
                {
                    LogIt.Warn(this, "Wanted to show an enabled graphic on the send lives button, but no graphic is assigned.");
                }
                else
                {
                    m_sendLivesGraphic_enabled.SetActive(true);
                }

                if (m_sendLivesGraphic_disabled != null)
                {
                    m_sendLivesGraphic_disabled.SetActive(false);
                }
            }
            else if(m_sendHeartsToFriendsList.Count == 0)
            {
                m_sendLivesButton.interactable = false;

                if (m_sendLivesGraphic_enabled != null)
                {
                    m_sendLivesGraphic_enabled.SetActive(false);
                }

                if (m_sendLivesGraphic_disabled == null)
                {
                    LogIt.Warn(this, "Wanted to show a disabled graphic on the send lives button, but no graphic is assigned.");
                }
                else
                {
                    m_sendLivesGraphic_disabled.SetActive(true);
                }
            }
        }

        void HandleHeartsSendToFriends(IAppRequestResult result)
        {
            LogIt.Garth(this, "HandleHeartsSendToFriends got result: " + result.RawResult);
            // Closes the popup whatever the result holds; the result is only logged.
            DispatchForcedCloseEvent();
        }
    }
}
