// Stand-in for Unity's UnityEngine.UI.Text (headless engine, see DESIGN.md).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
