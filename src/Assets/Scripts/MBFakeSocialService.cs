/*
 * Social service double that builds its answers from FakeSocialPlayerData assets assigned in the
 * inspector. Each query method starts a coroutine that waits a random 0.5 to 2 seconds of scaled
 * game time, then builds the result and invokes the callback, so answers arrive in later frames as
 * a network reply would. StartCoroutine needs the component's GameObject to be active, and
 * destroying the component during the wait stops the coroutine, so that callback never runs.
 * Identity, login and life-sending members return fixed values or succeed at once, and no code
 * here raises the connection events.
 */
namespace QuameVio.ServerService
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    
    public class MBFakeSocialService : MonoBehaviour, ISocialService, IService, IAutoInitService
    {
        /// <summary>
        /// Profiles served as friends, in this order in every result list; an empty array yields
        /// empty score and level lists, and lookups by id scan the whole array.
        /// </summary>
        [SerializeField]
        private FakeSocialPlayerData[] m_fakeSocialPlayerData;

        #region Public events

        public event Action ConnectionSuccessfulEvent;

        public event Action<string> ConnectionFailedEvent;

        public event Action ConnectionStatusChangedEvent;

        #endregion Public events

        #region Public methods and operators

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

        public void GetFriendsScores(int level, Action<List<SocialPlayerInfo>> callback)
        {
            StartCoroutine(DoGetFriendsScores(level, callback));
        }

        private IEnumerator DoGetFriendsScores(int level, Action<List<SocialPlayerInfo>> callback)
        {
            // The float overload of Random.Range includes both ends, so the delay lies between 0.5
            // and 2 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));

            if (callback != null)
            {
                List<SocialPlayerInfo> lst = new List<SocialPlayerInfo>();

                if(m_fakeSocialPlayerData.Length > 0)
                {
                    foreach(FakeSocialPlayerData data in m_fakeSocialPlayerData)
                    {
                        // Each friend gets the caller's level as LevelIndex and the asset's Score
                        // unchanged.
                        lst.Add(new SocialPlayerInfo(data.FacebookID, data.Name, data.Score, level));
                    }
                }

                callback(lst);
            }
        }

        public void GetFriendsHighestLevelsCompleted(Action<List<KeyValuePair<SocialPlayerInfo, int>>> callback)
        {
            StartCoroutine(DoGetFriendsHighestLevelsCompleted(callback));
        }

        private IEnumerator DoGetFriendsHighestLevelsCompleted(Action<List<KeyValuePair<SocialPlayerInfo, int>>> callback)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));
            if(callback != null)
            {
                List<KeyValuePair<SocialPlayerInfo, int>> lst = new List<KeyValuePair<SocialPlayerInfo, int>>();
                if(m_fakeSocialPlayerData.Length > 0)
                {
                    foreach (FakeSocialPlayerData data in m_fakeSocialPlayerData)
                    {
                        // The integer overload excludes its upper bound: with
                        // HighestLevelCompleted 3 the draw is -1..12 and the clamp caps it at 10,
                        // while with 0 it is -1..9. The asset value only bounds the draw, and -1
                        // can occur for anyone.
                        int s = Mathf.Clamp(UnityEngine.Random.Range(-1, data.HighestLevelCompleted + 10), -1, 10);
                        // The same random level is stored as the player's LevelIndex and as the
                        // pair's value.
                        lst.Add(new KeyValuePair<SocialPlayerInfo, int>(new SocialPlayerInfo(data.FacebookID, data.Name, data.Score, s), s));
                    }
                }
                callback(lst);
            }
        }

        public void GetReceivedMessages(string userID, Action<List<SocialMessageInfo>> callback)
        {
            StartCoroutine(DoGetReceivedMessages(userID, callback));
        }

        private IEnumerator DoGetReceivedMessages(string userID, Action<List<SocialMessageInfo>> callback)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));
            if(callback != null)
            {
                List<SocialMessageInfo> lst = new List<SocialMessageInfo>();
                // Always ten messages, each tagged with the requested userID; MessageId is never
                // set here.
                for(int i = 0; i <10; i++)
                {
                    SocialMessageInfo msg = new SocialMessageInfo();
                    msg.UserID = userID;
                    msg.Items = new List<SocialMessageItem>();
                    SocialMessageItem it;
                    it = new SocialMessageItem();
                    // Integer Range excludes its upper bound, so item types run 1..7 and
                    // quantities 1..3.
                    it.itemType = UnityEngine.Random.Range(1, 8);
                    it.quantity = UnityEngine.Random.Range(1, 4);
                    msg.Items.Add(it);
                    // Range(0, 2) returns 0 or 1, so about half the messages carry a second item.
                    if (UnityEngine.Random.Range (0, 2) == 1)
                    {
                        it = new SocialMessageItem ();
                        it.itemType = UnityEngine.Random.Range (1, 8);
                        it.quantity = UnityEngine.Random.Range (1, 4);
                        msg.Items.Add (it);
                    }

                    // Range(0, 100) yields 0..99, and 0..32 covers 33 of those values, so about a
                    // third of the messages are life requests and the rest are sent lives.
                    if (UnityEngine.Random.Range(0, 100) <= 32)
                    {
                        msg.MessageType = MessageType.requestLife;
                    }
                    else
                    {
                        msg.MessageType = MessageType.sentLife;
                    }
                    lst.Add(msg);
                }
                
                callback(lst);
            }
        }

        public void GetProfilePicture(string userId, Action<string, Texture2D> callback = null)
        {
            StartCoroutine(DoGetProfilePicture(userId, callback));
        }

        private IEnumerator DoGetProfilePicture(string userId, Action<string, Texture2D> callback)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));
            if (callback != null)
            {
                Texture2D t = null;
                // The scan does not stop at a match, so with duplicate ids the last match wins; an
                // unknown id leaves the texture null.
                foreach (FakeSocialPlayerData data in m_fakeSocialPlayerData)
                {
                    if (data.FacebookID == userId)
                    {
                        t = data.ProfileImage;
                    }
                }
                callback(userId, t);
            }
        }

        public void GetPlayerName(string userId, Action<string> callback = null)
        {
            StartCoroutine(DoGetPlayerName(userId, callback));
        }

        private IEnumerator DoGetPlayerName(string userId, Action<string> callback)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));
            if (callback != null)
            {
                string s = string.Empty;
                // As with pictures, the last matching asset supplies the name, and an unknown id
                // leaves the string empty.
                foreach (FakeSocialPlayerData data in m_fakeSocialPlayerData)
                {
                    if (data.FacebookID == userId)
                    {
                        s = data.Name;
                    }
                }
                callback(s);
            }
        }

        /// <summary>
        /// Unlike the queries, this succeeds synchronously with no delay and keeps no record.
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
        /// Always true, so sending is never refused.
        /// </summary>
        public bool CanSendLifeToFriend(string userId)
        {
            return true;
        }

        #endregion Public properties
    }
}
