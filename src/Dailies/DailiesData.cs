/*
 * Serializable data for daily rewards: a multiplier plus a list of reward names, each with an
 * integer weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Emoji
{
    [System.Serializable]
    public class DailyRewardSet
    {
        public string reward;
        public int weight;
    }

    [System.Serializable]
    public class DailiesData
    {
        public float multiplier;
        public List<DailyRewardSet> rewardSets = new List<DailyRewardSet>();
    }
}
