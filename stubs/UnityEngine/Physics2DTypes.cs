// Stand-in for Unity's UnityEngine.RaycastHit2D, Collision2D and PhysicsMaterial2D (headless 2D physics, see DESIGN.md).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 centroid;
        public Vector2 normal;
        internal float distance;
    }

    public class Collision2D
    {
        public Collider2D collider;

        public GameObject gameObject => collider.gameObject;
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
    }
}
