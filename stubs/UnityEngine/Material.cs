// Stand-in for Unity's UnityEngine.Material: a blank placeholder with a name and a colour (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        /// <summary>
        /// Copies only the name and colour, unlike Unity's copy constructor, which takes the
        /// source's shader and all its properties.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }
}
