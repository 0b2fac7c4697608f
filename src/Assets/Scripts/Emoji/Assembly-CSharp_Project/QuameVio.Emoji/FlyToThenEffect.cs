/*
 * Init stores the target and callback and starts the flight at once. The coroutine reads
 * FlyToPosition every frame, so changing it mid-flight retargets the object. When the flight ends,
 * the callback runs once and the object is pooled or destroyed.
 */
using System;
using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    // Moves its object to FlyToPosition along a curve, then calls back and goes back to the pool (or is destroyed).
    public class FlyToThenEffect : MonoBehaviour
    {
        public Vector3 FlyToPosition;
        public Vector3 curveMod;
        public float duration = 0.5f;

        private Action m_callback;

        public void Init(Vector3 flyToPosition, Action callback)
        {
            FlyToPosition = flyToPosition;
            m_callback = callback;
            StartFlySequenceCoroutine();
        }

        public void StartFlySequenceCoroutine()
        {
            StartCoroutine(FlySequence());
        }

        private IEnumerator FlySequence()
        {
            Vector3 start = transform.position;
            float timer = 0f;
            while (timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float factor = Mathf.Clamp01(timer / duration);
                // The sine bump is zero at both ends and largest halfway: at factor 0.5 the object
                // sits a full curveMod off the straight-line midpoint.
                transform.position = Vector3.Lerp(start, FlyToPosition, factor) + Mathf.Sin(factor * Mathf.PI) * curveMod;
            }

            Action callback = m_callback;
            // Cleared before it runs, so a callback that calls Init again keeps its new callback
            // instead of having it wiped.
            m_callback = null;
            if (callback != null)
            {
                callback();
            }

            IPoolable poolable = GetComponentInParent<IPoolable>();
            // Pooling needs an IPoolable on this object or a parent, with a prefab set; otherwise
            // the object is destroyed.
            if (poolable != null && poolable.prefab != null)
            {
                PoolManager.PoolObject(poolable);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
