/*
 * Offers hearts for purchase and, while the player is below their refill limit, shows a countdown
 * to the next heart. It also lets the player ask social friends for hearts or buy a higher refill
 * limit. Init supplies the heart item and an optional timer and prices the limit upgrade. Button
 * listeners and social-service handlers are attached at intro start and removed at outro end.
 * Asking friends sends the request directly when logged in; otherwise it starts a login, reports
 * the outcome to analytics and shows a generic fail popup on failure.
 */
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.ServerService;

namespace QuameVio.Emoji
{
    public class BuyLivesPopup : ConfirmCancelPopup
    {
        [SerializeField]
        private Text m_boosterQuantityText;
        [SerializeField]
        private Text m_boosterCostText;
        [SerializeField]
        private Button m_askFriendsButton;
        [SerializeField]
        private GameObject m_heartsCountFrame;
        [SerializeField]
        private Text m_heartsCountText;
        [SerializeField]
        private Text m_heartsCountText2;

        [SerializeField]
        private Text m_limitText;
        [SerializeField]
        private Button m_limitButton;
        

        /// <summary>
        /// Optional; when it is null the countdown reads "--:--" instead of a time.
        /// </summary>
        private HeartReplenishTimer m_heartReplenishTimer;

        public ItemData item;
        public ItemData limitItem;

        /// <summary>
        /// Raised with the limit item when the limit button is pressed; the purchase itself is left
        /// to whoever subscribes.
        /// </summary>
        public Action<ItemData> RequestPurchaseOfEvent;

        private ISocialService m_socialService;
        /// <summary>
        /// True only between a login started by the ask-friends button and its first success or
        /// failure callback.
        /// </summary>
        private bool _mWaitingForFacebookLoginResults;


        /// <summary>
        /// The limit cost is recalculated on every Init, so it follows the player's current refill
        /// limit each time the popup is prepared.
        /// </summary>
        public void Init(ItemData aItem, HeartReplenishTimer heartReplenishTimer = null)
        {
            m_heartReplenishTimer = heartReplenishTimer;
            item = aItem;
            UpdateLimitCost();
            if (m_boosterQuantityText != null)
            {
                m_boosterQuantityText.text = string.Empty + item.itemQuantity;
            }

            if (m_boosterCostText != null)
            {
                m_boosterCostText.text = string.Empty + item.itemCostGems;
            }
            
        }

        public void UpdateLimitCost()
        {
            limitItem = ItemService.GetItemByName("HeartRefill");
            // Cost grows with each limit step above 4: with a per-step value of 10 and a limit of
            // 6, the price is 10 × 2 = 20 gems.
            limitItem.itemCostGems = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitIncrease1Cost) * (SaveService.Instance.playerData.heartsRefillLimit - 4);

            m_limitText.text = Localization.ConvertInt(limitItem.itemCostGems);
        }


        private void Update()
        {
            // The timer frame is shown only while hearts are below the refill limit; at or above
            // the limit the countdown is hidden and cleared.
            if (SaveService.Instance.playerData.hearts < SaveService.Instance.playerData.heartsRefillLimit)
            {
                m_heartsCountFrame.SetActive(true);
                if (m_heartReplenishTimer != null)
                {
                    // timeLeftInSecs is read as whole seconds, so 125 shows as "02:05".
                    var timespan = new TimeSpan(0, 0, m_heartReplenishTimer.timeLeftInSecs);
                    int minutes = timespan.Minutes;
                    int seconds = timespan.Seconds;
                    m_heartsCountText2.text = string.Format("{0:00}:{1:00}", minutes, seconds);
                }
                else
                {
                    m_heartsCountText2.text = "--:--";
                }
            }
            else
            {
                m_heartsCountText2.text = string.Empty;
                m_heartsCountFrame.SetActive(false);
            }
        }

        protected override void OnIntroStart()
        {
            if (m_askFriendsButton != null)
            {
                m_askFriendsButton.onClick.AddListener(AskFriendsButtonClicked);
            }

	        if (m_limitButton != null)
	        {
		        m_limitButton.onClick.AddListener(BuyLifeExtender);
	        }



            // Removing before adding keeps each handler subscribed once, even if the intro runs
            // more than once.
            SocialService.ConnectionFailedEvent -= HandleFacebookLoginFailed;
            SocialService.ConnectionFailedEvent += HandleFacebookLoginFailed;

            SocialService.ConnectionSuccessfulEvent -= HandleFacebookLoginSuccess;
            SocialService.ConnectionSuccessfulEvent += HandleFacebookLoginSuccess;


            base.OnIntroStart();
        }

        protected override void OnOutroEnd()
        {
            if (m_askFriendsButton)
            {
                m_askFriendsButton.onClick.RemoveListener(AskFriendsButtonClicked);
            }

	        if (m_limitButton)
	        {
		        m_limitButton.onClick.RemoveListener(BuyLifeExtender);
	        }

            // Detaching here stops a closed popup from reacting to later logins started elsewhere.
            SocialService.ConnectionFailedEvent -= HandleFacebookLoginFailed;
            SocialService.ConnectionSuccessfulEvent -= HandleFacebookLoginSuccess;

            base.OnOutroEnd();
        }

        public void AskFriendsButtonClicked()
        {
            // When logged in, the request goes straight to the friends service. Otherwise the
            // player is sent to log in first, and the request is not sent again after the login
            // succeeds.
            if (SocialService.IsLoggedIn)
            {
                LogIt.Garth(this, "Want to ask friend for hearts! Logged in so showing share");
                var content = Localization.GetText("sendHeartMessage");
                var title = Localization.GetText("Fb_SendLives");
				LogIt.Garth(this, "Sending hearts through FbService now.");

				var fbFriendIds = new List<string>(FbService.instance.Friends.Keys);
				FbService.instance.AskFriendsForHearts();
            }
            else
            {
                LogIt.Garth(this, "Want to ask for hearts! Not logged in so gonna log in first.");
                _mWaitingForFacebookLoginResults = true;
                // These analytics handlers are added for each login attempt. Whichever outcome
                // arrives first removes both of them.
                SocialService.ConnectionSuccessfulEvent += TrackSuccessfulLoginAnalytics;
                SocialService.ConnectionFailedEvent += TrackFailedLoginAnalytics;

                SocialService.Login();
            }
        }

        private void BuyLifeExtender()
        {

            if( RequestPurchaseOfEvent != null )
            {
                RequestPurchaseOfEvent( limitItem );
            }

        }

        /// <summary>
        /// Unsubscribes both analytics handlers before logging the success event, so one login
        /// produces one event.
        /// </summary>
        void TrackSuccessfulLoginAnalytics()
        {
            SocialService.ConnectionSuccessfulEvent -= TrackSuccessfulLoginAnalytics;
            SocialService.ConnectionFailedEvent -= TrackFailedLoginAnalytics;
            Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.LOGIN, "AskFriends", true);
        }

        void TrackFailedLoginAnalytics(string obj)
        {
            SocialService.ConnectionSuccessfulEvent -= TrackSuccessfulLoginAnalytics;
            SocialService.ConnectionFailedEvent -= TrackFailedLoginAnalytics;
            Sony.Analytics.FacebookEvent(Sony.FacebookEffectorEnum.LOGIN, "AskFriends", false);

        }

        /// <summary>
        /// Looked up from the service loader on first use and cached afterwards.
        /// </summary>
        private ISocialService SocialService
        {
            get
            {
                if (m_socialService == null)
                {
                    m_socialService = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<ISocialService>();
                }

                return m_socialService;
            }
        }

        private void HandleFacebookLoginSuccess()
        {
            _mWaitingForFacebookLoginResults = false;
        }

        private void HandleFacebookLoginFailed(string errorMessage)
        {
            // Failures from logins that this popup did not start are ignored.
            if (_mWaitingForFacebookLoginResults == false)
            {
                return;
            }

            _mWaitingForFacebookLoginResults = false;
            LogIt.Error(this, "Facebook Login Failed with error " + errorMessage);

            var popupService = FindObjectOfType<PopupService>();
            if (popupService == null)
            {
                LogIt.Error(this, "Unable to find the PopupService");
                return;
            }

            var connectionFailurePopup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            if (connectionFailurePopup == null)
            {
                LogIt.Error(this, "null connectionFailurePopup");
                return;
            }

            // The same handler closes the fail popup from either its confirm or its cancel button;
            // removing it first keeps it from stacking.
            connectionFailurePopup.ConfirmEvent -= HandleCloseButtonConnectionFailureEvent;
            connectionFailurePopup.ConfirmEvent += HandleCloseButtonConnectionFailureEvent;
            connectionFailurePopup.CancelEvent -= HandleCloseButtonConnectionFailureEvent;
            connectionFailurePopup.CancelEvent += HandleCloseButtonConnectionFailureEvent;

            connectionFailurePopup.SetText(
                Localization.GetText("GenericFailPopup_InternetTitle"),
                Localization.GetText("GenericFailPopup_InternetBody"));

            popupService.OpenPopup(connectionFailurePopup);
        }

        /// <summary>
        /// Finds the fail popup again instead of keeping a reference, detaches itself from both
        /// buttons, then closes it. If either lookup fails, it logs an error and leaves the popup
        /// open.
        /// </summary>
        private void HandleCloseButtonConnectionFailureEvent()
        {
            var popupService = FindObjectOfType<PopupService>();
            if (popupService == null)
            {
                LogIt.Error(this, "Unable to find the PopupService. Not closing the connection failure popup.");
                return;
            }

            var connectionFailurePopup = popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
            if (connectionFailurePopup == null)
            {
                LogIt.Error(this, "null connectionFailurePopup. Will not close.");
                return;
            }

            connectionFailurePopup.ConfirmEvent -= HandleCloseButtonConnectionFailureEvent;
            connectionFailurePopup.CancelEvent -= HandleCloseButtonConnectionFailureEvent;

            popupService.ClosePopup(connectionFailurePopup);
        }

    }
}
