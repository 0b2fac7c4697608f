// Stand-in for Unity's UnityEngine.UI.ToggleGroup (headless engine, see DESIGN.md): the toggles that name it as their
// group, of which one is on (Toggle.isOn keeps that rule).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        internal IEnumerable<Toggle> toggles
        {
            get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); }
        }
    }
}
