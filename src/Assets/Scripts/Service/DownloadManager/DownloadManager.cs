/*
 * Gives lazy access to the single SonyDownloadManager through the IDownloadManager interface; the
 * first read creates a GameObject to host it.
 */
using UnityEngine;

namespace QuameVio.ServerService
{
    public static class DownloadManager
    {
        public static IDownloadManager Instance
        {
            get
            {
                if (SonyDownloadManager.Instance == null)
                {
                    GameObject go = new GameObject("BaseDownloadManager");
                    // Keeps the host object across scene loads.
                    Object.DontDestroyOnLoad(go);
                    SonyDownloadManager.Instance = go.AddComponent<SonyDownloadManager>();
                }
                return SonyDownloadManager.Instance;
            }
        }
    }
}
