/*
 * Represents one saved-emoji token that shows a count and emoji art. It can fly along an arc to a
 * target position with a trail effect, then destroys itself. The fly sequence first lets listeners
 * supply the target through RequestFlyToPositionEmoji, then moves the object, then removes the
 * trail and the object. Destruction, whether from the sequence or from elsewhere, passes this
 * token to FlyToCallback.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class EmojiSaved : MonoBehaviour
    {
        [SerializeField]
        private Text m_emojiSavedCountText;
        [SerializeField]
        private EmojiSpriteObject m_emojiSavedSprite;

        [SerializeField]
        private Transform m_trailEffectPlacement;
        [SerializeField]
        private GameObject m_trailEffectPrefab;
        private GameObject m_trialEffectInstance;

        /// <summary>
        /// Sideways bulge of the flight path: applied in full at the midpoint and not at all at the
        /// start or the end.
        /// </summary>
        public Vector3 curveMod = Vector3.zero; 

        /// <summary>
        /// Used as the target when no listener sets FlyToPosition before the flight distance is
        /// measured.
        /// </summary>
        private Vector3 m_flyToPosition = new Vector3(-1000, -1000, -1000);
        public Vector3 FlyToPosition
        {
            get { return m_flyToPosition; }
            set { m_flyToPosition = value; }
        }

        private Action<EmojiSaved> m_flyToCallback;
        public Action<EmojiSaved> FlyToCallback
        {
            get
            {
                return m_flyToCallback;
            }
            set
            {
                m_flyToCallback = value;
            }
        }
        public EmojiTypeEnum emojitype;

        public event Action<EmojiSaved> RequestFlyToPositionEmoji;

        private void OnDestroy()
        {
            DestroyTrailEffect();
            if(FlyToCallback != null)
            {
                FlyToCallback(this);
            }
        }

        public void SetCount(int count)
        {
            if (count > 0)
            {
                m_emojiSavedCountText.text = "x" + count.ToString();
            }
            else
            {
                m_emojiSavedCountText.text = string.Empty;
            }

        }

        public void SetEmojiArt(EmojiBaseData thisEmoji)
        {
            if (m_emojiSavedSprite != null)
            {
                m_emojiSavedSprite.Init(thisEmoji);
            }
        }

        public void StartFlySequenceCoroutine()
        {
            StartCoroutine(FlyToCollectionsButtonSequence());
        }

        private IEnumerator FlyToCollectionsButtonSequence()
        {
            CreateTrailEffect();
            // Listeners must set FlyToPosition here, synchronously, because the distance is read
            // on the next line.
            if (RequestFlyToPositionEmoji != null)
            {
                RequestFlyToPositionEmoji(this);
            }
            var distance = Vector3.Distance(transform.position, FlyToPosition);
            // Duration is the distance divided by a speed of 1, clamped to 0.1–1 seconds: a
            // distance of 0.05 flies in 0.1 s, 0.5 in 0.5 s and 300 in 1 s.
            var speed = 1f;
            yield return StartCoroutine(LerpAValueOverTime(transform.position, FlyToPosition, Mathf.Clamp(distance / speed, 0.1f, 1f), false));
            yield return new WaitForEndOfFrame();
            DestroyTrailEffect();
            Destroy(gameObject);
        }



        private IEnumerator LerpAValueOverTime(Vector3 startVec3, Vector3 endVec3, float duration, bool isScale)
        {
            float timer = 0;

            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            // Yields before moving, so the first step happens a frame later. The do-while form
            // still runs at least one step and ends with the factor clamped to exactly 1.
            do
            {
                yield return wait;
                timer += Time.deltaTime;


                var factor = Mathf.Clamp01(timer / duration);
                var currentValue = Vector3.Lerp(startVec3, endVec3, factor);

                if (isScale == true)
                {
                    transform.localScale = currentValue;
                }
                else
                {
                    // sin(factor·π) is 0 at both ends and 1 halfway, so the arc starts and lands
                    // exactly on the straight-line points.
                    transform.position = currentValue + (Mathf.Sin(factor * Mathf.PI) * curveMod);
                }

            } while (timer < duration);

        }

        private void DestroyTrailEffect()
        {
            if (m_trialEffectInstance != null)
            {
                Destroy(m_trialEffectInstance);
                m_trialEffectInstance = null;
            }
        }

        /// <summary>
        /// Replaces any existing trail, so each token keeps only one trail instance.
        /// </summary>
        private void CreateTrailEffect()
        {
            DestroyTrailEffect();
            m_trialEffectInstance = Instantiate(m_trailEffectPrefab);
            m_trialEffectInstance.transform.ParentToAndReset(m_trailEffectPlacement);
        }
    }
}
