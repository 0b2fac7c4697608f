// Stand-in for the publisher layer's Sony.Advertising (rewarded video): no video is ever available (see DESIGN.md).
using System;
using UnityEngine;

namespace Sony
{
    /// <summary>
    /// Rules are only stored and logged; ShowRewardedVideo calls failure at once (skipped if null),
    /// never success.
    /// </summary>
    public struct AdDisplayRules
    {
        public bool allowBooster;
        public bool allowOutOfHearts;
        public bool allowMissionSwap;
        public int sharedCooldownTimer;
        public int sharedMaxViews;
    }

    public enum AdLocation
    {
        MISSIONSWAP
    }

    public static class Advertising
    {
        public static AdDisplayRules DisplayRules;

        public static void SetDisplayRulesAndInitRewardedVideo(AdDisplayRules rules)
        {
            DisplayRules = rules;
            Debug.Log("Advertising: display rules set, max views " + rules.sharedMaxViews);
        }

        public static bool CanRequestVideo()
        {
            return false;
        }

        public static void ShowRewardedVideo(AdLocation location, Action success, Action failure)
        {
            Debug.Log("Advertising: rewarded video at " + location + " not available");
            if (failure != null) failure();
        }
    }
}
