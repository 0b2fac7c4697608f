using UnityEngine;

/// <summary>
/// Leaderboard data.
/// </summary>
[System.Serializable]
public struct LeaderboardData
{
    /// <summary>
    /// These public fields are what JsonUtility writes into the PlayerPrefs cache. Renaming one
    /// leaves that field at its default when older cached data loads.
    /// </summary>
    public string PlayerID;
    public string FacebookID;
    /// <summary>
    /// This is the 0-based position in the server list as set by BaseLeaderboardService, so 0 is
    /// first.
    /// </summary>
    public int Rank;
    public string Name;
    public int Score;

    /// <summary>
    /// Default Leaderboard instance.
    /// </summary>
    /// <returns>The default.</returns>
    public static LeaderboardData GetDefault()
    {
        LeaderboardData ret = GetInstance("Testerson", "garblefarble", 1, "TestersonIsTheBest", 300000);
        return ret;
    }

    /// <summary>
    /// Clones the Leaderboard data.
    /// </summary>
    /// <returns>The clone.</returns>
    /// <param name="myClone">My clone.</param>
    public static LeaderboardData GetClone(LeaderboardData myClone)
    {
        // LeaderboardData is a struct, so this is a field-by-field copy.
        LeaderboardData ret = GetInstance(myClone.PlayerID, myClone.FacebookID, myClone.Rank, myClone.Name, myClone.Score);
        return ret;
    }

    /// <summary>
    /// Gets the leaderboard instance.
    /// </summary>
    /// <returns>The instance.</returns>
    /// <param name="playerID">Player I.</param>
    /// <param name="facebookID">Facebook I.</param>
    /// <param name="rank">Rank.</param>
    /// <param name="name">Name.</param>
    /// <param name="score">Score.</param>
    public static LeaderboardData GetInstance(string playerID, string facebookID, int rank, string name, int score)
    {
        LeaderboardData ret = new LeaderboardData()
        {
            PlayerID = playerID,
            FacebookID = facebookID,
            Rank = rank,
            Name = name,
            Score = score
        };
        return ret;
    }

    /// <summary>
    /// Converts into leaderboarddata from a json string.
    /// </summary>
    /// <returns>The json.</returns>
    /// <param name="json">Json.</param>
    public static LeaderboardData FromJson(string json)
    {
        return JsonUtility.FromJson<LeaderboardData>(json);
    }

    /// <summary>
    /// Converts a leaderboarddata to a json string.
    /// </summary>
    /// <returns>The json string.</returns>
    /// <param name="thisData">This data.</param>
    public static string ToJson(LeaderboardData thisData)
    {
        return JsonUtility.ToJson(thisData);
    }

    public override string ToString()
    {
        return string.Format("[LeaderboardData] PlayerID={0}, FacebookID={1}, Rank={2}, Name={3}, Score={4}", PlayerID, FacebookID, Rank, Name, Score);
    }
}
