// Stand-in for Unity's UnityEngine.Rigidbody2D (headless 2D physics, see DESIGN.md).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1f;
        /// <summary>
        /// Internal here; in Unity, scripts set mass and velocity.
        /// </summary>
        internal float mass = 1f;
        internal Vector2 velocity;
        internal float angularVelocity;
        internal Vector2 force;
        internal float torque;

        public Rigidbody2D()
        {
            Physics2D.s_bodies.Add(this);
        }

        public void AddForce(Vector2 force)
        {
            this.force += force;
        }

        public void AddTorque(float torque)
        {
            this.torque += torque;
        }
    }
}
