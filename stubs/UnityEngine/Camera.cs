// Stand-in for Unity's UnityEngine.Camera (orthographic screen/world conversion), Ray and Screen (headless engine, see DESIGN.md).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        private static readonly List<Camera> s_cameras = new List<Camera>();

        public Camera()
        {
            s_cameras.Add(this);
        }

        // The first enabled MainCamera on an active scene object, in scene order (as FindObjectsOfType), without a scene scan.
        public static Camera main
        {
            get
            {
                s_cameras.RemoveAll(c => c == null);
                return s_cameras.Where(c => c.enabled && c.CompareTag("MainCamera") && c.gameObject.m_inScene && c.gameObject.activeInHierarchy)
                    .OrderBy(c => Engine.s_objects.IndexOf(c.gameObject)).FirstOrDefault();
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Always treats the camera as orthographic, with no near or far plane; Unity also handles
        /// perspective cameras, where z is a distance from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Quaternion r = transform.rotation;
            Vector3 local = new Quaternion(-r.x, -r.y, -r.z, r.w) * (position - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3((local.x / w + 1f) / 2f * Screen.width, (local.y / h + 1f) / 2f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The origin lies in the camera's own plane; Unity starts the ray on the near clip
            // plane.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * new Vector3(0f, 0f, 1f));
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; }

        public Vector3 direction { get; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;
    }
}
