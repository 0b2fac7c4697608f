/*
 * Mutable record of one friend's leaderboard data: id, display name, score and level index. It
 * offers a copy constructor and a readable ToString.
 */
namespace QuameVio.ServerService
{
    public class SocialPlayerInfo
    {
        private string m_userID = string.Empty;
        private string m_userName = string.Empty;

        /// <summary>
        /// Score and level stay at -1 when the parameterless constructor is used; the fake service
        /// can also pass -1 as a level from its random draw.
        /// </summary>
        private int m_score = -1;
        private int m_levelIndex = -1;

        public SocialPlayerInfo()
        {
            
        }

        public SocialPlayerInfo(string userID, string userName, int score, int levelIndex)
        {
            this.UserID = userID;
            this.UserName = userName;
            this.Score = score;
            this.LevelIndex = levelIndex;
        }

        /// <summary>
        /// Copies all four values. Strings are immutable and the numbers are value types, so later
        /// changes to either object do not reach the other.
        /// </summary>
        public SocialPlayerInfo(SocialPlayerInfo myClone) : this(myClone.UserID, myClone.UserName, myClone.Score, myClone.LevelIndex)
        {

        }

        public string UserID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public int Score
        {
            get { return m_score; }
            set { m_score = value; }
        }

        public int LevelIndex
        {
            get { return m_levelIndex; }
            set { m_levelIndex = value; }
        }

        public override string ToString()
        {
            return string.Format("[SocialPlayerInfo: UserID={0}, UserName={1}, Score={2}, LevelIndex={3}]", UserID, UserName, Score, LevelIndex);
        }

        
    }
}
