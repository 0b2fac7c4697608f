/*
 * Gives every Renderer under this object the same sortingOrder when enabled and whenever the
 * property is set.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class SortingOrder : MonoBehaviour
    {
        /// <summary>
        /// Whether disabled children are included; changing it alone reapplies nothing until the
        /// next enable or set.
        /// </summary>
        public bool includeInactive;

        [SerializeField]
        private int m_sortingOrder;

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set
            {
                m_sortingOrder = value;
                Apply();
            }
        }

        private void OnEnable()
        {
            Apply();
        }

        private void Apply()
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(includeInactive))
            {
                r.sortingOrder = m_sortingOrder;
            }
        }
    }
}
