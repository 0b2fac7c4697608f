/*
 * Applies one sorting layer name and one sorting order to every Renderer under this object, both
 * on enable and whenever either property is set.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class SortingLayer : MonoBehaviour
    {
        [SerializeField]
        private string m_sortingLayerName = "Default";
        [SerializeField]
        private int m_sortingOrder;

        public string sortingLayerName
        {
            get { return m_sortingLayerName; }
            set
            {
                m_sortingLayerName = value;
                Apply();
            }
        }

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
            // Includes this object's own renderer and inactive children; renderers added later
            // keep their own values until the next enable or property set.
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.sortingLayerName = m_sortingLayerName;
                r.sortingOrder = m_sortingOrder;
            }
        }
    }
}
