// Stand-in for Unity's UnityEditor.EditorUtility file panels: answers come from a queue the player fills (`file PATH`) (headless engine, see DESIGN.md).
using System.Collections.Generic;

namespace UnityEditor
{
    public static class EditorUtility
    {
        // Filled by the player; an empty queue answers "" (cancelled).
        public static readonly Queue<string> answers = new Queue<string>();

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return answers.Count > 0 ? answers.Dequeue() : "";
        }

        public static string OpenFilePanel(string title, string directory, string extension)
        {
            return answers.Count > 0 ? answers.Dequeue() : "";
        }
    }
}
