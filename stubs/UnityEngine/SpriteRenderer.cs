// Stand-in for Unity's UnityEngine.SpriteRenderer (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
