/*
 * Maps string keys to sprites and keeps a separate default sprite. GetIcon returns null for null,
 * empty or unknown keys, leaving the fallback to GetDefaultIcon up to the caller.
 */
using UnityEngine;
using System.Collections.Generic;

using FullInspector;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class LevelEditorIconDatabase : BaseScriptableObject {
        [SerializeField]
        Sprite m_defaultIcon;

        [SerializeField]
        Dictionary<string, Sprite> m_icons;

        public Sprite GetIcon(string key) {
            if (string.IsNullOrEmpty(key)) {
                return null;
            }

            if (m_icons.ContainsKey(key)) {
                return m_icons[key];
            }

            return null;
        }

        public Sprite GetDefaultIcon() {
            return m_defaultIcon;
        }
    }
}
