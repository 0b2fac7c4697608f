/*
 * Holds a LevelEditor reference found lazily: the first read searches the scene, and the search
 * runs again only while the cached value is null.
 */
using UnityEngine;

using System;

using Path = System.IO.Path;

using System.Xml.Serialization;
using System.IO;

using FullInspector;


namespace QuameVio.BubbleShooter.LevelEditor {
    public class LevelEditorAutomator : BaseBehavior {
        LevelEditor m_levelEditor;

        LevelEditor levelEditor {
            get {
                if (m_levelEditor == null) {
                    m_levelEditor = UnityEngine.Object.FindObjectOfType<LevelEditor>();
                }

                return m_levelEditor;
            }
        }


    }
}
