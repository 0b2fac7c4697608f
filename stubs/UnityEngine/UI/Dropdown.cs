// Stand-in for Unity's UnityEngine.UI.Dropdown (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        [SerializeField] private int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                // Unity returns early on an unchanged raw value or when there are no options, then
                // fires; this stub compares the clamped value and has no options check.
                int v = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0));
                if (m_Value != v)
                {
                    m_Value = v;
                    RefreshShownValue();
                    onValueChanged.Invoke(v);
                }
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts)
            {
                options.Add(new OptionData(t));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value < options.Count ? options[m_Value].text : "";
            }
        }
    }
}
