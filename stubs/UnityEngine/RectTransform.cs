// Stand-in for Unity's UnityEngine.RectTransform (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
