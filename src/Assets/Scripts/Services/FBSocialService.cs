/*
 * Adapts the shared Facebook service to the game's social-service interface. InitService attaches
 * handlers to its init and login events, and they turn each outcome into the status, success or
 * failure events. A successful login also stores the Facebook user id in the player data and syncs
 * it, loading the home screen when the sync succeeds. A local logged-out flag overrides the SDK's
 * login state from LogOut until the next Login.
 */
using System;
using QuameVio.ServerService;
using QuameVio.Social;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.ServerService
{
    public class FBSocialService : ISocialService, IService, IAutoInitService
    {
        private IFacebookService FBService
        {
            get { return FbService.instance; }
        }

        private const string HEART_OG_ITEM = "YOUR_OG_ITEM_ID";
        private const string PAC_APP_ID = "YOUR_FACEBOOK_APP_ID";
        private const string SEND_LIFE_PREF_KEY = "timer";

        public const string APP_NAME = "The Emoji Movie Game";

        private bool m_didLogOut;

        private string[] m_logInpermissions = new string[] { "public_profile", "user_friends" };

        public event Action ConnectionSuccessfulEvent;

        public event Action<string> ConnectionFailedEvent;

        public event Action ConnectionStatusChangedEvent;

        public void InitService()
        {
            // Handlers are attached before FBService.InitService so an event raised during init
            // reaches them.
            FBService.FacebookInitDoneEvent += HandleFacebookInitDoneEvent;
            FBService.FacebookHideUnityEvent += HandleFacebookHideUnityEvent;
            FBService.LoginStartedEvent += HandleLoginStartedEvent;
            FBService.LoginSuccessEvent += HandleLoginSuccessEvent;
            FBService.LoginCancelledEvent += HandleLoginCancelledEvent;
            FBService.LoginFailedEvent += HandleLoginFailedEvent;

            FBService.InitService();
        }

        public bool IsInited
        {
            get { return FBService.IsInitialized; }
        }

        public bool IsLoggedIn {
            get {
                // After LogOut this stays false, whatever the SDK reports, until Login clears the
                // flag.
                if (m_didLogOut) {
                    return false;
                } else {
                    return FBService.IsLoggedIn;
                }
            }
        }

        public void Login()
        {
            FBService.Login(m_logInpermissions);
            m_didLogOut = false;
        }

        public void LogOut()
        {
            FBService.LogOut();
            // The status event fires before m_didLogOut is set, so listeners reading IsLoggedIn
            // inside it still see the SDK's state.
            FireConnectionStatusChangedEvent();
            m_didLogOut = true;
        }

        public string UserID
        {
            get { return FBService.UserID; }
        }

        public string UserName
        {
            get { return FBService.UserName; }
        }

        private void FireConnectionStatusChangedEvent()
        {
            if (ConnectionStatusChangedEvent != null)
            {
                ConnectionStatusChangedEvent();
            }
            
        }

        private void FireConnectionSuccessfulEvent()
        {
            // Subscribers run before the Facebook id is stored and the sync starts, so during the
            // event the player data still holds the previous id.
            if (ConnectionSuccessfulEvent != null)
            {
                ConnectionSuccessfulEvent();
            }
            
            string playerFacebookId = FbService.instance.UserID;
            SaveService.Instance.playerData.facebookId = playerFacebookId;
            SaveService.Instance.SyncPlayerData (HandleJustLoggedInSyncComplete);
        }

        private void HandleJustLoggedInSyncComplete(bool syncWasSuccessful) {
            if (syncWasSuccessful) {
                BaseSceneController.LoadHomeScreen ();
            }
            else {
                LogIt.Warn (this, "Unable to sync after logging into facebook");
            }
        }

        private void HandleFacebookInitDoneEvent()
        {
            FireConnectionStatusChangedEvent();
        }

        private void HandleFacebookHideUnityEvent(bool hidden)
        {
            // A time scale of 0 halts time-scaled updates while the Facebook UI covers the game;
            // showing it again sets 1, replacing any other scale in use.
            if (hidden) Time.timeScale = 0f;
            else Time.timeScale = 1f;
        }

        private void HandleLoginStartedEvent()
        {

        }

        private void HandleLoginSuccessEvent()
        {
            // The status change goes out first, then the success event with its save and sync.
            FireConnectionStatusChangedEvent();
            FireConnectionSuccessfulEvent();
 
        }
        
        private void HandleLoginCancelledEvent()
        {
            FireConnectionStatusChangedEvent();
        }

        private void HandleLoginFailedEvent(string error)
        {
            // The failure message goes out before the general status change.
            if (ConnectionFailedEvent != null)
            {
                ConnectionFailedEvent(error);
            }
            FireConnectionStatusChangedEvent();
        }

        private void HandleInviteFriendCallback(bool error)
        {
        }
    }
}
