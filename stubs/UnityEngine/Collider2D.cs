// Stand-in for Unity's UnityEngine.Collider2D, CircleCollider2D and BoxCollider2D (headless 2D physics, see DESIGN.md).
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        protected Collider2D()
        {
            Physics2D.s_colliders.Add(this);
        }

        /// <summary>
        /// Internal here; Unity exposes attachedRigidbody as a public property.
        /// </summary>
        internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 Scale => transform.lossyScale;

        /// <summary>
        /// Rotation is ignored here: the offset is scaled but not rotated, and a box always stays
        /// axis-aligned, whereas Unity turns both the offset and the shape with the transform.
        /// </summary>
        internal Vector2 Center
        {
            get
            {
                Vector2 s = Scale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        // Signed distance from p to the shape's edge (negative inside) and the outward normal there.
        internal abstract float Separation(Vector2 p, out Vector2 normal);

        // First hit of a circle of radius r moving from o along unit direction d, for an o outside the grown shape.
        internal abstract bool Cast(Vector2 o, float r, Vector2 d, out float t, out Vector2 normal);

        public bool OverlapPoint(Vector2 point) => Separation(point, out _) <= 0f;

        internal static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float radius, out float t, out Vector2 normal)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), disc = b * b - (m.sqrMagnitude - radius * radius);
            t = -b - MathF.Sqrt(Math.Max(disc, 0f));
            normal = (o + d * t - c) / Math.Max(radius, 1e-6f);
            return disc >= 0f && t >= 0f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector2 s = Scale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override float Separation(Vector2 p, out Vector2 normal)
        {
            Vector2 d = p - Center;
            float m = d.magnitude;
            normal = m > 1e-6f ? d / m : Vector2.up;
            return m - WorldRadius;
        }

        internal override bool Cast(Vector2 o, float r, Vector2 d, out float t, out Vector2 normal)
        {
            return RayCircle(o, d, Center, WorldRadius + r, out t, out normal);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfSize
        {
            get
            {
                Vector2 s = Scale;
                return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f;
            }
        }

        internal override float Separation(Vector2 p, out Vector2 normal)
        {
            Vector2 q = p - Center, h = HalfSize;
            float dx = Math.Abs(q.x) - h.x, dy = Math.Abs(q.y) - h.y;
            if (dx > 0f || dy > 0f)
            {
                Vector2 v = new Vector2(Math.Max(dx, 0f) * Math.Sign(q.x), Math.Max(dy, 0f) * Math.Sign(q.y));
                normal = v.normalized;
                return v.magnitude;
            }
            normal = dx > dy ? new Vector2(q.x < 0f ? -1f : 1f, 0f) : new Vector2(0f, q.y < 0f ? -1f : 1f);
            return Math.Max(dx, dy);
        }

        internal override bool Cast(Vector2 o, float r, Vector2 d, out float t, out Vector2 normal)
        {
            // The box grown by r: two grown boxes and four corner circles; the first entry into any of them.
            Vector2 c = Center, h = HalfSize;
            t = float.PositiveInfinity;
            normal = Vector2.zero;
            RayBox(o, d, c, h + new Vector2(r, 0f), ref t, ref normal);
            RayBox(o, d, c, h + new Vector2(0f, r), ref t, ref normal);
            for (int i = 0; i < 4 && r > 0f; i++)
            {
                Vector2 corner = c + new Vector2(i % 2 == 0 ? -h.x : h.x, i < 2 ? -h.y : h.y);
                if (RayCircle(o, d, corner, r, out float tc, out Vector2 nc) && tc < t)
                {
                    t = tc;
                    normal = nc;
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        private static void RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h, ref float t, ref Vector2 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x - c.x : o.y - c.y, da = axis == 0 ? d.x : d.y, ha = axis == 0 ? h.x : h.y;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (Math.Abs(oa) > ha)
                    {
                        return;
                    }
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    n = axis == 0 ? new Vector2(-Math.Sign(da), 0f) : new Vector2(0f, -Math.Sign(da));
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter <= exit && enter >= 0f && enter < t)
            {
                t = enter;
                normal = n;
            }
        }
    }
}
