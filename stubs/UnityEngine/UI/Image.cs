// Stand-in for Unity's UnityEngine.UI.Image (headless engine, see DESIGN.md).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced
        }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }
}
