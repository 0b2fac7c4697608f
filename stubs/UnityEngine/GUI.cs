// Stand-in for Unity's UnityEngine.GUI (immediate-mode OnGUI): records what is drawn so the player can read and press it (headless engine, see DESIGN.md).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        // Set by the player: the label of the button to press; the next GUI.Button drawn with it returns true once.
        public static string press;

        // What was drawn in the latest frame that drew anything: button labels and label texts.
        public static readonly List<string> buttons = new List<string>();
        public static readonly List<string> labels = new List<string>();
        private static int s_frame = -1;

        public static bool Button(Rect position, string text)
        {
            NewFrame();
            buttons.Add(text);
            if (press != null && press == text)
            {
                press = null;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text)
        {
            NewFrame();
            labels.Add(text);
        }

        private static void NewFrame()
        {
            if (s_frame != Time.frameCount)
            {
                s_frame = Time.frameCount;
                buttons.Clear();
                labels.Clear();
            }
        }
    }
}
