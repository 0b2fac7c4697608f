/*
 * Declares a static event carrying a debug button's visibility as a bool.
 */
using System;

namespace QuameVio.Emoji
{
    public static class DebugButtonVisible
    {
        public static event Action<bool> DebugButtonVisiblityEvent;
    }
}
