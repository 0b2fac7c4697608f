/*
 * Serializable records that define a mission: identity, type and modifiers, the level gate and
 * selection weight, target and character filters, an optional color filter, and a growth curve of
 * level/amount points used to scale the required amount.
 */
using UnityEngine;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    [System.Serializable]
    public class GrowthDataPoint
    {
        public int level;
        public int amount;
    }

    [System.Serializable]
    public class MissionData
    {
        public string ID;
        public bool drawer = false;
        public MissionType missionType;
        public MissionModifier missionMod;
        public TimeframeModifier timeframeMod;
        public int requiredLevel;
        public int maxLevelForWeightBoost;
        public int weight;
        public int targetSelect;
        public CharacterEnum charSelect;
        public BubbleColorMask color = BubbleColorMask.none;

        public List<GrowthDataPoint> curve = new List<GrowthDataPoint>();
    }
}
