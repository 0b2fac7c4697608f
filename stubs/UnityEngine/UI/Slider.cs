// Stand-in for Unity's UnityEngine.UI.Slider (headless engine, see DESIGN.md).
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;

        [SerializeField] private float m_Value;

        public float value
        {
            get { return m_Value; }
            // Unlike Unity, setting the value raises no change event.
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
