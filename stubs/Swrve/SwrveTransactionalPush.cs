// Stand-in for Swrve's transactional push service (pushes to Facebook friends): each push is logged, none is sent (see DESIGN.md).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Send writes one log line, e.g. Swrve push UnlockedItem from u1 to [f1, f2] hat; a null friend
/// list logs as [].
/// </summary>
public class SwrveTransactionalPush
{
    public static readonly SwrveTransactionalPush Instance = new SwrveTransactionalPush();

    public void NewHighScore(List<string> friendIds, string userId)
    {
        Send("NewHighScore", friendIds, userId, null);
    }

    public void SentHeart(List<string> friendIds, string userId)
    {
        Send("SentHeart", friendIds, userId, null);
    }

    public void LeaderboardTookLead(List<string> friendIds, string userId)
    {
        Send("LeaderboardTookLead", friendIds, userId, null);
    }

    public void LeaderboardPassed(List<string> friendIds, string userId)
    {
        Send("LeaderboardPassed", friendIds, userId, null);
    }

    public void LeaderboardCatchingUp(List<string> friendIds, string userId)
    {
        Send("LeaderboardCatchingUp", friendIds, userId, null);
    }

    public void UnlockedItem(List<string> friendIds, string userId, string itemName)
    {
        Send("UnlockedItem", friendIds, userId, itemName);
    }

    private void Send(string push, List<string> friendIds, string userId, string detail)
    {
        Debug.Log("Swrve push " + push + " from " + userId + " to [" + string.Join(", ", friendIds ?? new List<string>()) + "]" + (detail == null ? "" : " " + detail));
    }
}
