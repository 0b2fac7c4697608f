// Stand-in for Unity's UnityEngine.QualitySettings: settings are kept, nothing is drawn (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int qualityLevel;
        public static int vSyncCount;
        public static int antiAliasing;

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }
    }
}
