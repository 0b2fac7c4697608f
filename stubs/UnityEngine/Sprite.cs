// Stand-in for Unity's UnityEngine.Sprite: a blank placeholder with a name (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name, texture = texture, rect = rect };
        }
    }
}
