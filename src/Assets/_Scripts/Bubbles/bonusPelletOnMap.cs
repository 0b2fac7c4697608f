/*
 * A poolable component with empty spawn and despawn hooks. The pool interface's gameObject is
 * implemented explicitly and returns the component's own GameObject.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class BonusPelletOnBoard : MonoBehaviour, IPoolable
    {

        public BonusPelletOnBoard()
        {

        }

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
            get { return base.gameObject; }
        }
    }
}
