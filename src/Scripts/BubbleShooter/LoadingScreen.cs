/*
 * Static entry point that sends level loading through one LoadingScreenLoader, found in the open
 * scene or else instantiated from a Resources prefab on first use. The loader's pre-load event is
 * relayed through this class's PreLoadLevelEvent, so callers subscribe here without holding the
 * loader.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class LoadingScreen
	{
        public static Action PreLoadLevelEvent;

        /// <summary>
        /// Reading this property creates or finds the loader if none is cached yet.
        /// </summary>
        public static bool isLoading
        {
            get
            {
                return loader.isLoading;
            }
        }

		public const string WORLD_MAP_SCENE = "WorldMapNew";
		public const string CHALLENGE_MODE_MAP_SCENE = "WorldMapChallenge";
		public const string GAME_PLAY_SCENE = "Gameplay";
		public const string TITLE_SCENE = "Title";
		public const string BASE_SCENE = "Base";

        static LoadingScreenLoader loader
        {
            get
            {
                // Lookup and subscription run only while the cached reference is null, so
                // OnPreLevelLoad is attached once per loader found or created.
                if (s_loader == null)
                {
                    //if it's in the scene, use the one present in the scene
                    s_loader = GameObject.FindObjectOfType<LoadingScreenLoader>();

                    //if it's missing, instantiate prefab
                    if (s_loader == null)
                    {
                        LoadingScreenLoader loaderPrefab = Resources.Load<LoadingScreenLoader>(path);

                        s_loader = GameObject.Instantiate<LoadingScreenLoader>(loaderPrefab);
                        if (s_loader == null)
                        {
                            Debug.LogError("Cannot find Loader object from the scene. Cannot find Loader from Resources folder: " + path);
                        }
                    }

                    s_loader.PreLoadLevelEvent += OnPreLevelLoad;
                }

                return s_loader;
            }
        }

        public static void LoadLevel(string levelName)
        {
            loader.LoadLevel(levelName);
        }

        public static void CallUpdateFromBlankScene()
        {
            loader.UpdateFromBlankScene();
        }

        /// <summary>
        /// Resources-relative path of the loader prefab used when the scene has none.
        /// </summary>
        const string path = "Loading/LoadingScreen";

		static LoadingScreenLoader s_loader;

        static void OnPreLevelLoad()
        {
            // Skips the call when nobody has subscribed, since invoking a null delegate throws.
            if (PreLoadLevelEvent != null)
            {
                PreLoadLevelEvent();
            }
        }
	}
}
