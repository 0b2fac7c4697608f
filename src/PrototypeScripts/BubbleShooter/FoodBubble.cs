/*
 * A colored layer bubble whose pop animation plays a particle effect picked by the bubble's color.
 * A color-to-prefab table is built from the serialized pairs the first time it is needed.
 * PopAnimationSequence takes a pooled effect for the current color and moves it onto the board. It
 * then hides the bubble, waits for the particles to stop and returns the effect to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using QuameVio.BubbleShooter.BoardTypes;

namespace QuameVio.BubbleShooter
{
    public class FoodBubble : ColoredBubble
    {
#region Fields

        [SerializeField] private ColorGameObjectPair[] popEffectPrefabPairs;
        private Dictionary<BubbleColorMask, GameObject> m_popEffectPrefabs;

#endregion

#region Accessors

        /// <summary>
        /// Built once on first read and cached from then on. If the serialized pairs repeat a
        /// color, Dictionary.Add throws.
        /// </summary>
        private Dictionary<BubbleColorMask, GameObject> popEffectPrefabs
        {
            get
            {
                if (m_popEffectPrefabs == null)
                {
                    m_popEffectPrefabs = new Dictionary<BubbleColorMask, GameObject>();
                    foreach (var pair in popEffectPrefabPairs)
                    {
                        m_popEffectPrefabs.Add(pair.color, pair.gameObject);
                    }
                }
                return m_popEffectPrefabs;
            }
        }

        public override bool isLayer
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region BaseBubble Overrides

        protected override IEnumerator PopAnimationSequence()
        {
            if (popEffectPrefab == null)
            {
                yield break;
            }

            // Indexing throws KeyNotFoundException when the bubble's color has no pair.
            GameObject popEffect = PoolManager.GetInstance(popEffectPrefabs[bubbleColorMask]);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            // The local transform is zeroed first, so reparenting to the board's container keeps
            // the effect where the bubble is while taking it out from under this object.
            if (row != -1 && col != -1 && !isDropped)
            {
                popEffect.transform.parent = board.bubbleContainer;
            }

            ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);

            collider2d.enabled = false;
            bubbleArt.SetActive(false);

            // Polls once per frame until the particle system stops playing, then gives the effect
            // back to the pool.
            while (particleSystem.isPlaying)
            {
                yield return null;
            }
            PoolManager.PoolObject(popEffect);
        }

        #endregion

    }

}
