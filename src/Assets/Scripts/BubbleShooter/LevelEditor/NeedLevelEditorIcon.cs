/*
 * Gives any scene object an inspector-set icon key through INeedLevelEditorIcon, without needing
 * paintable behaviour.
 */
using UnityEngine;


namespace QuameVio.BubbleShooter.LevelEditor {
    public class NeedLevelEditorIcon : MonoBehaviour, INeedLevelEditorIcon {
        [SerializeField]
        protected string m_iconKey;

        public string iconKey {
            get {
                return m_iconKey;
            }
        }
    }
}
