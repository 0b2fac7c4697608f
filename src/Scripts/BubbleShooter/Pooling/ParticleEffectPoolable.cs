using UnityEngine;
using System.Collections;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A Poolable class for use with all ParticleSystem prefabs.
    /// </summary>
    public class ParticleEffectPoolable : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// autoDestroy takes effect only when playback started through Play() ends.
        /// </summary>
        public bool autoDestroy;
        public bool poolOnDestroy = false;

        public GameObject prefab //implements IPoolable
        {
            get;
            set;
        }

        private ParticleSystem m_particleSystem;

        /// <summary>
        /// Caches the first ParticleSystem found on this object or its children.
        /// </summary>
        private ParticleSystem particleSystem
        {
            //lazy init for performance boost
            get
            {
                if (m_particleSystem == null)
                {
                    m_particleSystem = GetComponentInChildren<ParticleSystem>();
                }
                return m_particleSystem;
            }
        }

        /// <summary>
        /// Play particle system and its children.
        /// </summary>
        /// <param name="withChildren">If set to <c>true</c> with children.</param>
        public void Play(bool withChildren = true)
        {
            particleSystem.Play(withChildren);

            // Each call starts a watcher that acts when playback ends.
            StartCoroutine(DestroyOnFinish());
        }

        /// <summary>
        /// Waits on finish. Destroys this gameObject if is it set the flag to destroy on 
        /// finish.
        /// </summary>
        /// <returns>The on finish.</returns>
        private IEnumerator DestroyOnFinish()
        {
            //wait for frame because ParticleSystem.isPlaying may return false for that frame
            yield return null;
            while (particleSystem.isPlaying)
            {
                yield return null;
            }
            // The object is destroyed rather than pooled when poolOnDestroy is off or prefab is
            // unset. prefab is set only for instances created by PoolManager.
            if (autoDestroy)
            {
                if (poolOnDestroy && prefab != null)
                {
                    PoolManager.PoolObject(this);
                }
                else
                {
                    GameObject.Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// This method is from IPoolable and works with PoolManager. This method is called when poolManager.getInstance is called.
        /// </summary>
        public virtual void OnSpawn()//implements IPoolable
        {
            // Removes particles left from the previous use and rewinds the system before it may
            // play again.
            particleSystem.Clear();
            particleSystem.Simulate(0.0f, true, true);
            // Playing through Play() also starts the end watcher.
            if (particleSystem.playOnAwake)
            {
                Play();
            }
        }

        /// <summary>
        /// This method is from IPoolable and works with PoolManager. This method is called when poolManager.pool is called.
        /// </summary>
        public virtual void OnDespawn()//implements IPoolable
        {
            particleSystem.Stop();
        }

        GameObject IPoolable.gameObject
        {
            get { return gameObject; }
        }
    }
}
