// Stand-in for Unity's UnityEngine.UI.ToggleGroup (headless engine, see DESIGN.md): of the active toggles that name it as
// their group, the one that comes on turns the others off.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in FindObjectsOfType<Toggle>().Where(t => t.group == this && t != toggle))
            {
                other.isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            return FindObjectsOfType<Toggle>().Any(t => t.group == this && t.isOn);
        }
    }
}
