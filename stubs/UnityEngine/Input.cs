// Stand-in for Unity's UnityEngine.Input: pointer, touch and key state that the player sets before a frame (headless engine, see DESIGN.md).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }

        public TouchPhase phase { get; internal set; }
    }

    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Space, Escape, Return, Backspace, Tab, Comma, Period,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftControl, RightControl, LeftAlt, RightAlt, LeftShift, RightShift, LeftCommand
    }

    public static class Input
    {
        // What the player set (the wanted state), and what this frame reports.
        internal static Vector3 s_pointer;
        internal static readonly bool[] s_pressed = new bool[3];
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly bool[] s_held = new bool[3], s_down = new bool[3], s_up = new bool[3];
        private static HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        private static Vector3 s_lastPointer;
        private static Touch[] s_touches = new Touch[0];

        /// <summary>
        /// Always true in this stub; Unity reports whether a mouse device is actually detected.
        /// </summary>
        public static bool mousePresent
        {
            get { return true; }
        }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// At most 1 here, since only the first pointer becomes a touch; Unity counts every finger
        /// on the screen.
        /// </summary>
        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static bool anyKeyDown
        {
            get { return s_keysDown.Count > 0 || s_down.Any(d => d); }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return s_held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_up[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keysUp.Contains(key);
        }

        // No axis is moved: the player has no wheel or stick.
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        // Turns the wanted state into this frame's state with one-frame down/up edges; the first pointer is also touch 0.
        internal static void BeginFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                s_down[b] = s_pressed[b] && !s_held[b];
                s_up[b] = !s_pressed[b] && s_held[b];
                s_held[b] = s_pressed[b];
            }
            s_keysDown = new HashSet<KeyCode>(s_keys.Except(s_keysHeld));
            s_keysUp = new HashSet<KeyCode>(s_keysHeld.Except(s_keys));
            s_keysHeld = new HashSet<KeyCode>(s_keys);
            mousePosition = s_pointer;
            TouchPhase phase = s_down[0] ? TouchPhase.Began : s_up[0] ? TouchPhase.Ended
                : s_pointer != s_lastPointer ? TouchPhase.Moved : TouchPhase.Stationary;
            s_touches = s_held[0] || s_up[0] ? new[] { new Touch { position = s_pointer, phase = phase } } : new Touch[0];
            s_lastPointer = s_pointer;
        }

        internal static void Reset()
        {
            System.Array.Clear(s_pressed);
            s_keys.Clear();
            BeginFrame();
            BeginFrame();
        }
    }
}
