// Stand-in for Unity's UnityEngine.GameObject: components, activation, tag and layer (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_inScene;
        internal bool m_isPrefab;
        internal bool m_keepOnLoad;
        internal bool m_toStart;
        internal int m_messages = -1;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity reports an error for a tag not defined
        /// in its tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here, while Unity allows only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            m_name = name;
            Attach(new Transform());
            Engine.Created(this);
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        // Prefabs are never active in the hierarchy, as in Unity.
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.m_parent;
                return m_activeSelf && !m_isPrefab && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !was);
            }
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            m_messages = -1;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
                }
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (m_inScene && activeInHierarchy)
            {
                Engine.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !(go.m_isPrefab ? go.m_activeSelf : go.activeInHierarchy))
            {
                return;
            }
            found.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.transform.m_children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                // Inactive GameObjects are searched here too, while Unity's GetComponentInParent
                // returns only components on active GameObjects unless asked to include inactive
                // ones.
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        // Delivers a message with an argument to every component (physics and UI stand-ins use it).
        internal void SendMessageToAll(string name, object arg)
        {
            if (m_inScene && activeInHierarchy)
            {
                foreach (Component c in m_components.ToArray())
                {
                    Engine.Send(c, name, arg);
                }
            }
        }
    }
}
