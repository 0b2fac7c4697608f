// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (headless engine, see DESIGN.md).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
