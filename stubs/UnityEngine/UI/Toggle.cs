// Stand-in for Unity's UnityEngine.UI.Toggle (headless engine, see DESIGN.md).
using System;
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

        // In a group, the last toggle on stays on unless the group allows switching off.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    if (group != null && (m_IsOn || (!group.AnyTogglesOn() && !group.allowSwitchOff)))
                    {
                        m_IsOn = true;
                        group.NotifyToggleOn(this);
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
