/*
 * One leaderboard row, filled field by field from a reply's JSON entry.
 */
using System;

public class LeaderboardElement 
{
    public string playerId;
    public string facebookId;
    public string playerName;
    public DateTime lastUpdatedOn;
    public int score;
    public int previousScore;
    public int accountLevel;
}
