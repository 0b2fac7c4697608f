// Stand-in for Unity's UnityEngine.Physics (3D gravity setting only; headless engine, see DESIGN.md).
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }
}
