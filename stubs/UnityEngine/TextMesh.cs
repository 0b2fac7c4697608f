// Stand-in for Unity's UnityEngine.TextMesh (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = "";
    }
}
