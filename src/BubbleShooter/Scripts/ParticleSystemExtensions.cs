/*
 * Extension that switches a ParticleSystem's emission on or off through its enableEmission
 * property.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public static class ParticleSystemExtensions
    {
        public static void SetEmissionEnabled(this ParticleSystem particleSystem, bool enabled)
        {
            particleSystem.enableEmission = enabled;
        }
    }
}
