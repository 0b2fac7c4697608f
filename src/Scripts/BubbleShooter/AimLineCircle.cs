/*
 * A pooled dot of the dotted aim line. NormalAimLine sets distanceFromOrigin to place it along the
 * path, and tints and fades its spriteRenderer. The spawn and despawn hooks do nothing.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class AimLineCircle : MonoBehaviour, IPoolable
    {

        GameObject IPoolable.gameObject { get { return base.gameObject; } }

        private float m_distanceFromOrigin;
        public float distanceFromOrigin { get { return m_distanceFromOrigin; } set { m_distanceFromOrigin = value; } }

        public SpriteRenderer spriteRenderer;

        public GameObject prefab { get; set; }

        public void OnSpawn()
        {

        }

        public void OnDespawn()
        {

        }
    }
}
