/*
 * Poolable component that does nothing on spawn or despawn and exposes its prefab and GameObject
 * through IPoolable.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

public class TrailTail : MonoBehaviour, IPoolable
{
    public GameObject prefab { get; set; }

    public void OnSpawn()
    {
    }

    public void OnDespawn()
    {
    }

    #region IPoolable implementation
    GameObject IPoolable.gameObject {
        get
        {
            return this.gameObject;
        }
    }
    #endregion
}
