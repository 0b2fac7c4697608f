// Stand-in for Unity's UnityEngine.UI.Toggle (headless engine, see DESIGN.md).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;
        // Not a serialized field here, so that filling a built scene's blank fields gives no toggle a group of its own.
        public ToggleGroup group { get; set; }

        // In a group, the toggle that comes on turns the others off, and the last one on stays on.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    if (group != null && m_IsOn)
                    {
                        foreach (Toggle other in group.toggles.Where(t => t != this))
                        {
                            other.isOn = false;
                        }
                    }
                    else if (group != null && !group.toggles.Any(t => t.isOn))
                    {
                        m_IsOn = true;
                    }
                    onValueChanged.Invoke(m_IsOn);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
