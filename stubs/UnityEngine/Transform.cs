// Stand-in for Unity's UnityEngine.Transform: hierarchy and local/world position, rotation, scale (headless engine, see DESIGN.md).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a tree of transforms that stores only local position, rotation and scale and derives
    /// world values by walking up the parents; SetParent moves a node between child lists, can keep
    /// its world pose, and reports any change in whether its object is active in the hierarchy.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent != null ? m_parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { m_LocalPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_parent != null ? m_parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_parent != null ? Inverse(m_parent.rotation) * value : value; }
        }

        public Vector3 lossyScale
        {
            // This stub multiplies scales axis by axis and ignores the parents' rotation, unlike
            // Unity, where a rotated parent with non-uniform scale changes this result.
            get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_parent != null ? m_parent.root : this; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == m_parent)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.ActiveChanged(gameObject, !wasActive);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent is left as it is in this stub, unlike Unity, which
            // reorders the scene's root objects.
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(System.Math.Clamp(index, 0, m_parent.m_children.Count), this);
            }
        }

        private Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_parent != null ? m_parent.TransformPoint(v) : v;
        }

        private Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Inverse(m_LocalRotation) * ((m_parent != null ? m_parent.InverseTransformPoint(p) : p) - m_LocalPosition);
            return new Vector3(Divide(v.x, m_LocalScale.x), Divide(v.y, m_LocalScale.y), Divide(v.z, m_LocalScale.z));
        }

        // AddComponent<RectTransform>() puts a RectTransform in this one's place, as Unity does.
        internal void ReplaceWith(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            t.m_parent = m_parent;
            t.m_children = m_children;
            m_children.ForEach(c => c.m_parent = t);
            if (m_parent != null)
            {
                m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
            }
            t.m_gameObject = gameObject;
            gameObject.m_components[0] = t;
            gameObject.m_messages = -1;
            m_destroyed = true;
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
