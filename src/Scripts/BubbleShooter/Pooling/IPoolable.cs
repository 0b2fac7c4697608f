/*
 * Objects a pool can reuse: the prefab they came from, plus spawn and despawn hooks.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public interface IPoolable
    {
        GameObject gameObject { get; }
        GameObject prefab { get; set; }
        void OnSpawn();
        void OnDespawn();
    }
}
