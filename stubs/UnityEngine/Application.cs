// Stand-in for Unity's UnityEngine.Application, SystemInfo and their enums: paths from the environment, a headless device (headless engine, see DESIGN.md).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum ThreadPriority
    {
        Low = 0,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

        public static string dataPath
        {
            get { return FullPath(Environment.GetEnvironmentVariable("PLAYER_ASSETS_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Assets")); }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = FullPath(Environment.GetEnvironmentVariable("PLAYER_DATA_DIR") ?? "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static bool isEditor
        {
            // Always false here; Unity returns true when the game runs inside the Editor.
            get { return false; }
        }

        public static string bundleIdentifier
        {
            get { return "com.sonypicturestelevision.emojigame"; }
        }

        public static NetworkReachability internetReachability
        {
            // A fixed value; Unity reports the device's actual connection state, including
            // NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity opens it with the system's default handler.
            Debug.Log("Application.OpenURL: " + url);
        }

        // Sends OnApplicationQuit to the scene and tells the player to stop.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }

        private static string FullPath(string path)
        {
            return Path.GetFullPath(path).TrimEnd('/', '\\');
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "standin-" + Environment.MachineName.ToLowerInvariant(); }
        }

        public static string deviceModel
        {
            get { return "Headless"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
