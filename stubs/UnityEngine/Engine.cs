// Stand-in for the Unity player loop: scene objects, messages, the frame, scenes and prefabs, for the player and tests (headless engine, see DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<(Object obj, double time)> s_destroyQueue = new List<(Object, double)>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static readonly List<(string name, int index, Action build)> s_scenes = new List<(string, int, Action)>();
        internal static (Scene scene, Action build, AsyncOperation op)? s_pendingLoad;
        internal static Scene s_activeScene;
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly string[] s_frameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        private static List<GameObject> s_staging;
        private static bool s_prefabMode;
        private static double s_fixedTime;

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_scenes.Add((name, buildIndex, build));
        }

        public static void RegisterResource(string path, Object obj)
        {
            s_resources[path] = obj;
        }

        // Objects made inside build are a prefab: out of the scene, no messages, until instantiated.
        public static T Prefab<T>(Func<T> build)
        {
            bool outer = s_prefabMode;
            s_prefabMode = true;
            T result = default;
            try
            {
                Stage(() => result = build());
            }
            finally
            {
                s_prefabMode = outer;
            }
            return result;
        }

        // Input for the next frames: the pointer at a screen point, pressed or not (button 0 is also touch 0).
        public static void Pointer(Vector3 screenPosition, bool pressed, int button = 0)
        {
            Input.s_pointer = screenPosition;
            Input.s_pressed[button] = pressed;
        }

        public static void Key(KeyCode key, bool held)
        {
            if (held)
            {
                Input.s_keys.Add(key);
            }
            else
            {
                Input.s_keys.Remove(key);
            }
        }

        // Sends a message (e.g. OnApplicationPause with true) to every active component in the scene.
        public static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                go.SendMessageToAll(message, arg);
            }
        }

        public static void Frame()
        {
            // A queued scene load completes whole at the start of the next Frame, and its
            // AsyncOperation reports done at once, whereas Unity may spread an asynchronous load
            // over several frames.
            if (s_pendingLoad != null)
            {
                var (scene, build, op) = s_pendingLoad.Value;
                s_pendingLoad = null;
                SceneManager.Load(scene, build);
                op.isDone = true;
            }
            Time.frameCount++;
            // Each frame moves time by the fixed Time.FrameStep scaled by timeScale, not by
            // measured real time as in Unity, so a run repeats the same frame for frame.
            Time.deltaTime = Time.FrameStep * Time.timeScale;
            Input.BeginFrame();
            RunStarts();
            float frameDelta = Time.deltaTime;
            // Nothing caps how many FixedUpdate steps one frame may run, unlike Unity, which
            // limits the time fed to them with Time.maximumDeltaTime.
            for (s_fixedTime += frameDelta; s_fixedTime >= Time.fixedDeltaTime; s_fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Broadcast("Update");
            Coroutines.Run(false);
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here, while Unity calls it once per GUI event, usually
            // several times a frame.
            Broadcast("OnGUI");
            Coroutines.Run(true);
            // Due destruction runs only after the end-of-frame coroutines, so an object destroyed
            // earlier in the frame still gets OnGUI; Unity finishes destruction before rendering,
            // which comes before OnGUI.
            for (var due = Due(); due.Length > 0; due = Due())
            {
                Array.ForEach(due, DestroyNow);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            Time.s_time += frameDelta;
            Time.s_unscaledTime += Time.FrameStep;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.Where(go => go.transform.m_parent == null).ToArray())
            {
                DestroyNow(go);
            }
            s_objects.Clear();
            s_destroyQueue.Clear();
            s_resources.Clear();
            s_scenes.Clear();
            s_pendingLoad = null;
            s_activeScene = default;
            Coroutines.Clear();
            Time.s_time = Time.s_unscaledTime = s_fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            QuitRequested = false;
            Input.Reset();
            SceneManager.Reset();
        }

        private static Object[] Due()
        {
            var due = s_destroyQueue.Where(d => d.time <= Time.s_time).ToArray();
            s_destroyQueue.RemoveAll(d => d.time <= Time.s_time);
            return due.Select(d => d.obj).ToArray();
        }

        // Only objects with a component awoken since they were last found all started are looked at.
        private static void RunStarts()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                go.m_toStart = go.m_toStart && go.m_components.Exists(c => c.m_awoken && !c.m_started);
                if (!go.m_toStart)
                {
                    continue;
                }
                foreach (Component c in Live(go))
                {
                    if (!c.m_started && c.m_awoken && c.Enabled)
                    {
                        c.m_started = true;
                        if (Send(c, "Start", null) is IEnumerator routine && c is MonoBehaviour mb)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        // Objects none of whose components has the message are skipped without copying their component lists.
        private static void Broadcast(string message)
        {
            int bit = 1 << Array.IndexOf(s_frameMessages, message);
            foreach (GameObject go in s_objects.ToArray())
            {
                if ((Messages(go) & bit) == 0)
                {
                    continue;
                }
                foreach (Component c in Live(go))
                {
                    if ((Messages(c) & bit) != 0 && c.m_started && c.Enabled)
                    {
                        Send(c, message, null);
                    }
                }
            }
        }

        // The components of an active scene object, each checked again just before it is handed out.
        private static IEnumerable<Component> Live(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!c.m_destroyed && go.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        // Which of the frame messages any component of go has (found again after a component is added).
        private static int Messages(GameObject go)
        {
            if (go.m_messages < 0)
            {
                go.m_messages = 0;
                foreach (Component c in go.m_components)
                {
                    go.m_messages |= Messages(c);
                }
            }
            return go.m_messages;
        }

        // Which of the frame messages the component's class has (bit i for s_frameMessages[i]), found once.
        private static int Messages(Component c)
        {
            if (c.m_messages < 0)
            {
                c.m_messages = 0;
                for (int i = 0; i < s_frameMessages.Length; i++)
                {
                    c.m_messages |= Method(c.GetType(), s_frameMessages[i], false) != null ? 1 << i : 0;
                }
            }
            return c.m_messages;
        }

        // Calls the method named message (any access, declared anywhere up the class chain), as Unity's messages; exceptions are logged.
        internal static object Send(Object target, string message, object arg)
        {
            MethodInfo method = Method(target.GetType(), message, arg != null);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo Method(Type type, string message, bool withArg)
        {
            var key = (type, message, withArg);
            if (!s_methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    MethodInfo[] found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == message && m.GetParameters().Length <= (withArg ? 1 : 0)).ToArray();
                    method = found.FirstOrDefault(m => m.GetParameters().Length == 1) ?? found.FirstOrDefault();
                }
                s_methods[key] = method;
            }
            return method;
        }

        internal static void Created(GameObject go)
        {
            go.m_isPrefab = s_prefabMode;
            if (s_staging != null)
            {
                s_staging.Add(go);
            }
            else
            {
                go.m_inScene = true;
                s_objects.Add(go);
            }
        }

        // Runs build with new objects held back from the scene; returns them.
        internal static List<GameObject> Stage(Action build)
        {
            List<GameObject> outer = s_staging;
            s_staging = new List<GameObject>();
            try
            {
                build();
                return s_staging;
            }
            finally
            {
                s_staging = outer;
            }
        }

        // Puts staged objects in the scene, then Awake and OnEnable on the active ones (or hands them to an outer stage).
        internal static void Activate(List<GameObject> staged)
        {
            if (s_staging != null)
            {
                s_staging.AddRange(staged);
                return;
            }
            staged = staged.Where(go => !go.m_isPrefab && !go.m_destroyed).ToList();
            foreach (GameObject go in staged)
            {
                go.m_inScene = true;
                s_objects.Add(go);
            }
            foreach (GameObject go in staged)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (go.activeInHierarchy && !c.m_destroyed)
                    {
                        Awaken(c);
                    }
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                c.gameObject.m_toStart = true;
                Send(c, "Awake", null);
            }
            if (c.Enabled && !c.m_destroyed && c.gameObject.activeInHierarchy)
            {
                Send(c, "OnEnable", null);
            }
        }

        // A GameObject became active or inactive in the hierarchy: OnEnable (Awake first if never awoken) or OnDisable down its tree.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.m_inScene)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (active)
                {
                    Awaken(c);
                }
                else if (c.m_awoken && c.Enabled)
                {
                    Send(c, "OnDisable", null);
                }
                if (!active && c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    ActiveChanged(go, false);
                }
                go.transform.m_parent?.m_children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            }
            else if (obj is Component c)
            {
                if (c.gameObject.m_inScene && c.m_awoken)
                {
                    if (c.Enabled && c.gameObject.activeInHierarchy)
                    {
                        Send(c, "OnDisable", null);
                    }
                    Send(c, "OnDestroy", null);
                }
                c.gameObject.m_components.Remove(c);
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (go.m_inScene && c.m_awoken)
                {
                    Send(c, "OnDestroy", null);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.m_components.ForEach(c => c.m_destroyed = true);
            go.m_destroyed = true;
        }
    }
}
