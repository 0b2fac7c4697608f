/*
 * Base for a MonoBehaviour with one live instance per type. Get finds an active instance in the
 * scene on first use and caches it. Awake keeps the first instance across scene loads and removes
 * the ones that come after it.
 */
using UnityEngine;

namespace Utils
{
    public abstract class MBSingleton<T> : MonoBehaviour where T : MBSingleton<T>
    {
        private static T s_instance;

        public static T Get
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                }
                return s_instance;
            }
        }

        public static bool Exists
        {
            get { return Get != null; }
        }

        protected virtual void Awake()
        {
            if (s_instance != null && s_instance != this)
            {
                // Removes only this component and leaves its GameObject in place.
                Destroy(this);
                return;
            }
            s_instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
