// Stand-in for Unity's UnityEngine.Time: game time advances by a fixed step per frame (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        internal static double s_time;
        internal static double s_unscaledTime;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        public static int frameCount { get; internal set; }
    }
}
