// Stand-in for Unity's UnityEngine.UI.Scrollbar (headless engine, see DESIGN.md).
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value
        {
            get { return m_Value; }
            // Unlike Unity, setting the value raises no change event.
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
