using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Pool manager.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {

        /// <summary>
        /// Pools are keyed by prefab asset, and each list holds inactive instances of that prefab.
        /// </summary>
        private static PoolManager s_instance;

        /// <summary>
        /// Accessing this creates a PoolManager GameObject when none exists.
        /// </summary>
        private static PoolManager instance
        {
            get
            {
                if (s_instance == null)
                {
                    CreateInstance();
                }
                return s_instance;
            }
        }

        private static Dictionary<GameObject, Transform> s_prefabContainerDictionary;

        /// <summary>
        /// Recreated lazily after OnDestroy or CleanUpPool has cleared it.
        /// </summary>
        private static Dictionary<GameObject, Transform> prefabContainerDictionary
        {
            get
            {
                if (s_prefabContainerDictionary == null)
                {
                    s_prefabContainerDictionary = new Dictionary<GameObject, Transform>();
                }
                return s_prefabContainerDictionary;
            }
        }

        private static Dictionary<GameObject, List<IPoolable>> s_prefabPoolDictionary;

        private static Dictionary<GameObject, List<IPoolable>> prefabPoolDictionary
        {
            get
            {
                if (s_prefabPoolDictionary == null)
                {
                    s_prefabPoolDictionary = new Dictionary<GameObject, List<IPoolable>>();
                }
                return s_prefabPoolDictionary;
            }
        }

        /// <summary>
        /// Unity's awake method sets the static instance variable.
        /// </summary>
        void Awake()
        {
            if (s_instance != null)
            {
                // Only this component is removed from a duplicate, and its GameObject stays.
                Destroy(this);
                return;
            }
            s_instance = this;
        }

        void OnDestroy()
        {
            // Only the active instance clears the shared state, so destroying a duplicate leaves
            // the pools intact.
            if (s_instance == this)
            {
                s_instance = null;
                s_prefabContainerDictionary = null;
                s_prefabPoolDictionary = null;
            }
        }

        /// <summary>
        /// Creates an instance of PoolManager.
        /// 
        /// NOTE: make sure that this IS NOT CALLED DURING AWAKE(), as this can caused conflicting issues 
        /// when trying to destroy the instace of PoolManager. 
        /// </summary>
        private static void CreateInstance()
        {
            GameObject newGameObject = new GameObject("PoolManager");
            newGameObject.AddComponent<PoolManager>();
        }

        /// <summary>
        /// Drops the references only. The next use creates a new manager with empty pools.
        /// </summary>
        public static void CleanUpPool()
        {
            s_instance = null;
            s_prefabContainerDictionary = null;
            s_prefabPoolDictionary = null;
        }

        public static void PreloadObjects(GameObject prefab, int quantity)
        {
            // All instances are taken first and then pooled. Taking and pooling one at a time
            // would hand back the same instance each time and create only one. A negative quantity
            // throws when sizing the array.
            GameObject[] placeholder = new GameObject[quantity];
            for (int i = 0; i < quantity; i++)
            {
                placeholder[i] = GetInstance(prefab);
            }
            for (int i = 0; i < quantity; i++)
            {
                PoolObject(placeholder[i]);
            }
        }

        /// <summary>
        /// Gets the instance from the pool.
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="prefab">Prefab.</param>
        public static GameObject GetInstance(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("The prefab is null. Can't fetch the instance.");
                return null;
            }
            IPoolable poolable = null;
            if (prefabPoolDictionary.ContainsKey(prefab))
            {
                List<IPoolable> pool = prefabPoolDictionary[prefab];
                if (pool.Count > 0)
                {
                    // Reuses the oldest pooled instance first.
                    poolable = pool[0];
                    pool.RemoveAt(0);
                }
            }
            //no instance availiable in pool, need to create a new instance
            if (poolable == null)
            {
                GameObject instance = Instantiate(prefab) as GameObject;
                poolable = instance.GetComponent<IPoolable>();
                if (poolable == null)
                {
                    Debug.LogError("The gameObject you are trying to instantiate must have an IPoolable component attached to it.");
                    return null;
                }
                // Instances without prefab cannot be pooled, so prefab is set here on first
                // creation.
                poolable.prefab = prefab;
            }
            // Activated before OnSpawn so that spawn code can start coroutines, as
            // ParticleEffectPoolable.Play does.
            poolable.gameObject.SetActive(true);
            poolable.OnSpawn();
            // Moves the instance out of its pool container to the scene root.
            poolable.gameObject.transform.parent = null;
            return poolable.gameObject;
        }

        /// <summary>
        /// Pools the object.
        /// </summary>
        /// <param name="poolable">Poolable.</param>
        public static void PoolObject(IPoolable poolable)
        {
            // An instance with no prefab is left as is, still active and not pooled.
            if (poolable.prefab == null)
            {
                Debug.LogWarning(poolable.gameObject.name + " - Prefab is null.");
                return;
            }
            GameObject prefab = poolable.prefab;
            if (!prefabPoolDictionary.ContainsKey(prefab))
            {
                prefabPoolDictionary.Add(prefab, new List<IPoolable>());
            }
            prefabPoolDictionary[prefab].Add(poolable);
            // Deactivated before OnDespawn runs.
            poolable.gameObject.SetActive(false);
            poolable.OnDespawn();

            Transform prefabContainer = null;
            if (prefabContainerDictionary.ContainsKey(prefab))
            {
                prefabContainer = prefabContainerDictionary[prefab];
            }
            else
            {
                // One container per prefab, named after it and parented under the manager, which
                // may be created at this point.
                prefabContainer = new GameObject(prefab.name).transform;
                prefabContainer.parent = instance.transform;
                prefabContainerDictionary.Add(prefab, prefabContainer);
            }

            // Keeps the world position.
            poolable.gameObject.transform.SetParent(prefabContainer);

            // Restores full opacity on every sprite, inactive children included, so a faded
            // instance spawns opaque next time.
            SpriteRenderer[] allRenderers = poolable.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            if (allRenderers.Length > 0)
            {
                for (int i = 0; i < allRenderers.Length; i++)
                {
                    Color color = allRenderers[i].color;
                    color.a = 1;
                    allRenderers[i].color = color;
                }
            }

        }

        /// <summary>
        /// Pools the object.
        /// </summary>
        /// <param name="gameObjectPoolable">Game object poolable.</param>
        public static void PoolObject(GameObject gameObjectPoolable)
        {
            IPoolable poolable = gameObjectPoolable.GetComponent<IPoolable>();
            //IF YOU ARE SEEING THIS ERROR MESSAGE. YOU FORGOT TO SET YOUR PREFABS TO BE POOLED. IF YOU ARE EXPECTING TO BE ABLE TO POOL SOME GAMEOBJECT
            //JUST MAKE SURE IT GETS THE CORRECT CSHARP HOLD THAT IS I-POOLABLE. YOU CAN DO THIS VERY EASILY BY TAKING EXISTING ONES AND ADDING ON TO THEM MORE
            //C# THAT FORCES THEM TO BE POOLED. BEST WAY TO DO THIS IS TAKE THE COMPONENTS THAT ARE C# AND CHANGE THEM WITH YOUR POOLABLE CLASS'S.
            if (poolable == null)
            {

                Debug.LogError("The gameObject you are trying to pool must have an IPoolable component attached to it.");
                return;
            }
            PoolObject(poolable);
        }
    }

}
