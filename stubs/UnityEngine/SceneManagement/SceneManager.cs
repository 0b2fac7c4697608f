// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the builders the player registered (headless engine, see DESIGN.md).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return Engine.s_activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadSceneAsync(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Request(s => s.name == sceneName, sceneName);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Request(s => s.index == sceneBuildIndex, "#" + sceneBuildIndex);
        }

        private static bool s_started;

        internal static void Reset()
        {
            s_started = false;
            sceneLoaded = null;
            activeSceneChanged = null;
        }

        // The load happens at the start of the next frame, as in Unity.
        private static AsyncOperation Request(Func<(string name, int index, Action build), bool> match, string what)
        {
            var found = Engine.s_scenes.Where(match).ToArray();
            if (found.Length == 0)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.s_pendingLoad = (new Scene { name = found[0].name, buildIndex = found[0].index }, found[0].build, op);
            return op;
        }

        // Destroys everything not kept by DontDestroyOnLoad, builds the scene, then Awake/OnEnable and the events.
        internal static void Load(Scene scene, Action build)
        {
            foreach (GameObject go in Engine.s_objects.Where(go => go.transform.m_parent == null && !go.m_keepOnLoad).ToArray())
            {
                Engine.DestroyNow(go);
            }
            Engine.s_objects.RemoveAll(go => go.m_destroyed);
            Scene previous = Engine.s_activeScene;
            Engine.s_activeScene = scene;
            bool first = !s_started;
            s_started = true;
            if (first)
            {
                RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            }
            Engine.Activate(Engine.Stage(build));
            activeSceneChanged?.Invoke(previous, scene);
            // Always Single here, since this stub has no additive loading, which Unity offers
            // through LoadSceneMode.Additive.
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
            if (first)
            {
                RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
            }
        }

        // The static [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies.
        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when);
            foreach (MethodInfo m in methods.ToArray())
            {
                m.Invoke(null, null);
            }
        }
    }
}
