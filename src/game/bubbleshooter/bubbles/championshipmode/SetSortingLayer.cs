/*
 * Puts every Renderer under this object, inactive ones included, on the named sorting layer when
 * enabled and whenever sortingLayer is set; renderers added later wait for the next enable or set.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class SetSortingLayer : MonoBehaviour
    {
        [SerializeField]
        private string m_sortingLayer = "Default";

        public string sortingLayer
        {
            get { return m_sortingLayer; }
            set
            {
                m_sortingLayer = value;
                Apply();
            }
        }

        private void OnEnable()
        {
            Apply();
        }

        private void Apply()
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.sortingLayerName = m_sortingLayer;
            }
        }
    }
}
