// Stand-in for Unity's UnityEngine.Renderer: nothing is drawn, the settings are kept (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
        public Material material;
    }
}
