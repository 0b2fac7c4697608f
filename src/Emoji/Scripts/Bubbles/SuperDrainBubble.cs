/*
 * Modifier bubble that exposes a configured drain effect as its trail effect, logging an error and
 * returning null when none is assigned.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    public class SuperDrainBubble : SuperPowerModifierBubble
    {
        [SerializeField]
        private GameObject drainEffectVFX;

        public GameObject GetTrailEffect()
        {
            if (drainEffectVFX == null)
            {
                Debug.LogError("Trail effect for super drain bubble not found");
                return null;
            }
            return drainEffectVFX;
        }
    }
}
