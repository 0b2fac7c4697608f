/*
 * A poolable component with empty spawn and despawn hooks, so pooled bubble art gets only
 * PoolManager's activation, reparenting and prefab tracking; subclasses can override the virtual
 * hooks.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BubbleArtPoolable : MonoBehaviour, IPoolable
    {
        public GameObject prefab
        {
            get;
            set;
        }

        public virtual void OnSpawn()
        {
        }

        public virtual void OnDespawn()
        {
        }

        GameObject IPoolable.gameObject
        {
            get { return gameObject; }
        }
    }
}
