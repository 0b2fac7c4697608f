namespace QuameVio.ServerService
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class FakeSocialService : ISocialService, IService, IAutoInitService
    {
        #region Public events

        public event Action ConnectionSuccessfulEvent;

        public event Action<string> ConnectionFailedEvent;

        public event Action ConnectionStatusChangedEvent;

        #endregion Public events
        #region Public methods and operators

        /// <summary>
        /// Nothing to prepare, since IsInited already returns true.
        /// </summary>
        public void InitService()
        {
        }

        #endregion Public methods and operators
        #region Public properties

        public bool IsInited
        {
            get
            {
                return true;
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                return true;
            }
        }

        public void Login()
        {
        }

        public void LogOut()
        {
        }

        public string UserID
        {
            get
            {
                return "0000";
            }
        }

        public string UserName
        {
            get
            {
                return "FakeUser";
            }
        }

        public void PostMyScore(string textOfPost, string caption, Action<bool> callback = null)
        {
        }

        public void InviteFriends()
        {
        }

        public void AskFriends()
        {

        }

        /// <summary>
        /// The level argument is ignored; a non-null callback gets a new empty list before this
        /// method returns.
        /// </summary>
        public void GetFriendsScores(int level, Action<List<SocialPlayerInfo>> callback)
        {
            if (callback != null)
            {
                callback(new List<SocialPlayerInfo>());
            }
        }

        public void GetFriendsHighestLevelsCompleted(Action<List<KeyValuePair<SocialPlayerInfo, int>>> callback)
        {
            if (callback != null)
            {
                callback(new List<KeyValuePair<SocialPlayerInfo, int>>());
            }
        }

        public void GetReceivedMessages(string userID, Action<List<SocialMessageInfo>> callback)
        {
            if (callback != null)
            {
                callback(new List<SocialMessageInfo>());
            }
        }

        /// <summary>
        /// The requested id is echoed back with a null texture, so handlers must cope with a
        /// missing picture.
        /// </summary>
        public void GetProfilePicture(string userId, Action<string, Texture2D> callback = null)
        {
            if (callback != null)
            {
                callback(userId, null);
            }
        }

        /// <summary>
        /// Every id resolves to the same placeholder name.
        /// </summary>
        public void GetPlayerName(string userId, Action<string> callback = null)
        {
            if (callback != null)
            {
                callback("fake");
            }
        }

        /// <summary>
        /// Succeeds immediately and records nothing, so repeated sends to the same friend all
        /// succeed.
        /// </summary>
        public void SendLifeToFriend(string userId, Action<bool> callback = null)
        {
            if (callback != null)
            {
                callback(true);
            }
        }

        public void DeleteMessageId(SocialMessageInfo messageInfo, Action<bool> callback = null)
        {
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Always true, so no friend is ever treated as already served.
        /// </summary>
        public bool CanSendLifeToFriend(string userId)
        {
            return true;
        }

        #endregion Public properties
    }
}
