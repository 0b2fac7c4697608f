using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Fills the pools at scene start so the first spawns reuse instances instead of instantiating.
    /// </summary>
    public class PrewarmPoolObjects : MonoBehaviour
    {
        [Serializable]
        public class PrefabCountPair
        {
            public GameObject prefab;   //assumes all particle effects already self destroy
            public int count;
        }

        public PrefabCountPair[] prewarmedPrefabs;

        // Use this for initialization
        void Awake()
        {
            //spawn the required gameObjects and pool them immediately after spawn
            foreach (PrefabCountPair i in prewarmedPrefabs)
            {
                // All instances are created before any is pooled. Otherwise GetInstance would keep
                // returning the one just pooled.
                List<GameObject> tempStorage = new List<GameObject>();
                for (int j = 0; j < i.count; j++)
                {
                    tempStorage.Add(PoolManager.GetInstance(i.prefab));
                }

                foreach (GameObject garbage in tempStorage)
                {
                    PoolManager.PoolObject(garbage);
                }
            }
        }
    }
}
