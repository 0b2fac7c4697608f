/*
 * Modifier bubble whose pop and trail effects depend on its super type, looked up in a serialized
 * list of type and effect entries.
 */
using System.Collections;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class SuperFillBubble : SuperPowerModifierBubble
    {
        [System.Serializable]
        public struct SuperPopEffectPair
        {
            public SuperType superType;
            public GameObject popEffect;
            public GameObject trailEffect;
        }

        [SerializeField]
        private SuperPopEffectPair[] m_popEffects;

        public override void Pop()
        {
            // Every entry matching the current super type starts its own effect, and then the base
            // pop runs.
            foreach (var effect in m_popEffects)
            {
                if (effect.superType == MySuperType)
                {
                    StartCoroutine(CreateSpecificPopEffect(effect.popEffect));
                }
            }
            base.Pop();
        }

        public GameObject GetTrailEffect()
        {
            // The first matching entry wins; no match logs an error and returns null.
            foreach (var effect in m_popEffects)
            {
                if (effect.superType == MySuperType)
                {
                    return effect.trailEffect;
                }
            }
            Debug.LogError("Trail effect for super fill bubble not found");
            return null;
        }

        private IEnumerator CreateSpecificPopEffect(GameObject superPopEffect)
        {
            // The pooled effect sits at this bubble's origin, plays, and goes back to the pool
            // once its particle system stops.
            GameObject popEffect = PoolManager.GetInstance(superPopEffect);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);

            while (particleSystem.isPlaying)
            {
                yield return null;
            }

            PoolManager.PoolObject(popEffect);
        }
    }
}
