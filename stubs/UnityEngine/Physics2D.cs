// Stand-in for Unity's UnityEngine.Physics2D: queries over the scene's 2D colliders and a plain fixed-step simulation (see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const float ContactOffset = 0.01f;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        private static readonly HashSet<int> s_ignoredLayerPairs = new HashSet<int>();
        private static Dictionary<(Collider2D, Collider2D), bool> s_contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore)
            {
                s_ignoredLayerPairs.Add(key);
            }
            else
            {
                s_ignoredLayerPairs.Remove(key);
            }
        }

        private static bool Ignored(Collider2D a, Collider2D b)
        {
            int la = a.gameObject.layer, lb = b.gameObject.layer;
            return s_ignoredLayerPairs.Contains(Math.Min(la, lb) * 32 + Math.Max(la, lb));
        }

        private static List<Collider2D> Live(int layerMask)
        {
            s_colliders.RemoveAll(c => c == null);
            return s_colliders.Where(c => c.gameObject.m_inScene && c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        private static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(layerMask))
            {
                float t;
                Vector2 n;
                if (c.Separation(origin, out n) < radius)
                {
                    t = 0f;
                    n = -d;
                }
                else if (d.sqrMagnitude == 0f || !c.Cast(origin, radius, d, out t, out n) || t > distance)
                {
                    continue;
                }
                hits.Add(new RaycastHit2D { collider = c, centroid = origin + d * t, normal = n, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(origin, radius, direction, distance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Live(layerMask).Where(c => c.Separation(point, out _) < radius).ToArray();
        }

        // How deep a overlaps b, and the normal along which a leaves b.
        private static float Depth(Collider2D a, Collider2D b, out Vector2 normal)
        {
            if (a is CircleCollider2D ca)
            {
                return ca.WorldRadius - b.Separation(ca.Center, out normal);
            }
            if (b is CircleCollider2D cb)
            {
                float depth = cb.WorldRadius - a.Separation(cb.Center, out normal);
                normal = -normal;
                return depth;
            }
            BoxCollider2D ba = (BoxCollider2D)a, bb = (BoxCollider2D)b;
            Vector2 d = ba.Center - bb.Center, h = ba.HalfSize + bb.HalfSize;
            float ox = h.x - Math.Abs(d.x), oy = h.y - Math.Abs(d.y);
            normal = ox < oy ? new Vector2(d.x < 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y < 0f ? -1f : 1f);
            return Math.Min(ox, oy);
        }

        private static bool Dynamic(Rigidbody2D body) => body != null && !body.isKinematic;

        internal static void Step(float dt)
        {
            s_bodies.RemoveAll(b => b == null);
            if (s_bodies.Count == 0 && s_contacts.Count == 0)
            {
                return;
            }
            foreach (Rigidbody2D b in s_bodies.Where(b => b.gameObject.m_inScene && b.gameObject.activeInHierarchy))
            {
                if (!b.isKinematic)
                {
                    b.velocity += (gravity * b.gravityScale + b.force / b.mass) * dt;
                    // Torque is divided by mass here, not by the rotational inertia Unity uses.
                    b.angularVelocity += b.torque / b.mass * dt * Mathf.Rad2Deg;
                }
                b.force = Vector2.zero;
                b.torque = 0f;
                b.transform.position += (Vector3)(b.velocity * dt);
                b.transform.rotation = Quaternion.Euler(0f, 0f, b.angularVelocity * dt) * b.transform.rotation;
            }

            List<Collider2D> colliders = Live(~0);
            Rigidbody2D[] owners = colliders.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!Dynamic(owners[i]) || colliders[i].isTrigger)
                {
                    continue;
                }
                // Only a dynamic body against static or kinematic colliders is pushed apart here;
                // two dynamic bodies pass through each other, which Unity's solver would separate.
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (Dynamic(owners[j]) || colliders[j].isTrigger || Ignored(colliders[i], colliders[j]))
                    {
                        continue;
                    }
                    float depth = Depth(colliders[i], colliders[j], out Vector2 n);
                    if (depth > 0f)
                    {
                        Rigidbody2D body = owners[i];
                        body.transform.position += (Vector3)(n * depth);
                        float vn = Vector2.Dot(body.velocity, n);
                        if (vn < 0f)
                        {
                            // Friction is never applied here; Unity slows sliding bodies by the
                            // materials' friction.
                            float bounce = Math.Max(colliders[i].sharedMaterial?.bounciness ?? 0f, colliders[j].sharedMaterial?.bounciness ?? 0f);
                            body.velocity -= (1f + bounce) * vn * n;
                        }
                    }
                }
            }

            var contacts = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = 0; j < colliders.Count && owners[i] != null; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if ((owners[j] != null && j <= i) || owners[i] == owners[j] || Ignored(a, b)
                        || (!trigger && !Dynamic(owners[i]) && !Dynamic(owners[j])))
                    {
                        continue;
                    }
                    if (Depth(a, b, out _) > (trigger ? 0f : -ContactOffset))
                    {
                        contacts[(a, b)] = trigger;
                    }
                }
            }

            foreach (var pair in contacts)
            {
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, s_contacts.ContainsKey(pair.Key) ? "Stay2D" : "Enter2D");
            }
            foreach (var pair in s_contacts.Where(p => !contacts.ContainsKey(p.Key)))
            {
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit2D");
            }
            s_contacts = contacts;
        }

        private static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (a == null || b == null)
            {
                return;
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            a.gameObject.SendMessageToAll(message, trigger ? b : new Collision2D { collider = b });
            b.gameObject.SendMessageToAll(message, trigger ? a : new Collision2D { collider = a });
        }
    }
}
