/*
 * Draws the aim path as a stream of pooled dots that flow from the path's start toward its end.
 * Setting points rebuilds a cached list of segments with cumulative start distances and the total
 * length, and GetPoint turns a distance along the path into a position from that cache. Each
 * LateUpdate while isOn, AddRemoveCircles keeps dots spaced distanceBetweenCircles apart over the
 * whole length, then MoveCircles advances them by circleSpeed and fades the far half. All dots
 * share one material instance, so the color property tints them together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{

    /// <summary>
    /// One cached straight piece of the path in 2D; startDistance is the path length that comes
    /// before it.
    /// </summary>
    internal class LineSegment {
        public float startDistance;
        public float length;
        public Vector2 startPoint;
        public Vector2 endPoint;
        public Vector2 normalizedDirection;
    }

    public class NormalAimLine : MonoBehaviour {

        [SerializeField]
        float m_length;
        [SerializeField]
        Vector3[] m_points;
        public float distanceBetweenCircles = 0.5f;
        public float circleSpeed = 1f;

        public GameObject circlePrefab;
        public Material circleMaterial;
        /// <summary>
        /// Clone of circleMaterial, created on first use so that tinting does not change the shared
        /// asset.
        /// </summary>
        private Material m_circleMaterialInstance;

        /// <summary>
        /// -1 marks that no aim line sound is tracked, and the field is reset to it whenever the
        /// dots are cleared.
        /// </summary>
        private int aimLineSFXPlayingID = -1;

        private Material circleMaterialInstance {
            get {
                if (m_circleMaterialInstance == null) {
                    m_circleMaterialInstance = new Material(circleMaterial);
                }

                return m_circleMaterialInstance;
            }
        }

        public Color color {
            get {
                return circleMaterialInstance.color;
            }
            set {
                circleMaterialInstance.color = value;
            }
        }

        bool m_isOn = true;
        public bool isOn {
            get {
                return m_isOn;
            }
            set {
                // Only the switch to off acts at once: the path is dropped and every dot returns
                // to the pool. Switching on just lets LateUpdate resume once points is set again.
                bool wasOn = m_isOn;
                m_isOn = value;

                if (wasOn != m_isOn) {
                    if (!m_isOn) {
                        points = null;
                        AddRemoveCircles();
                    }
                }
            }
        }

        public float length {
            get {
                return m_length;
            }
            private set {
                m_length = value;
            }
        }

        public Vector3[] points {
            get {
                return m_points;
            }
            set {
                // Fewer than two points cannot form a segment, so the path is cleared instead; the
                // caches are rebuilt only if a path existed.
                if (value == null || value.Length < 2) {
                    if (m_points != null) {
                        m_points = null;
                        UpdateCaches();
                    }
                    return;
                }

                // An equal-length array with the same values leaves the old array and caches in
                // place, so resending an unchanged path costs no rebuild.
                if (m_points != null && m_points.Length == value.Length) {
                    bool changed = false;
                    for (int i = 0; i < value.Length; i++)
                        if (!m_points[i].Equals(value[i])) changed = true;
                    if (changed) {
                        m_points = value;
                        UpdateCaches();
                    }
                }
                else {
                    m_points = value;
                    UpdateCaches();
                }
            }
        }

        //aim line caches
        [SerializeField]
        List<LineSegment> m_lineSegments;

        private List<LineSegment> lineSegments {
            get {
                if (m_lineSegments == null) {
                    m_lineSegments = new List<LineSegment>();
                }

                return m_lineSegments;
            }
        }

        //aim line circles
        [SerializeField]
        List<AimLineCircle> m_aimLineCircles;

        private List<AimLineCircle> aimLineCircles {
            get {
                if (m_aimLineCircles == null) {
                    m_aimLineCircles = new List<AimLineCircle>();
                }

                return m_aimLineCircles;
            }
        }

        private AimLineCircle firstCircle {
            get {
                return aimLineCircles.Count > 0 ? aimLineCircles[0] : null;
            }
        }

        private AimLineCircle lastCircle {
            get {
                return aimLineCircles.Count > 0 ? aimLineCircles[aimLineCircles.Count - 1] : null;
            }
        }


        /// <summary>
        /// Segments are measured in 2D, so z is ignored. Example: points (0,0), (3,4) and (3,10)
        /// give a segment of length 5 starting at 0 and one of length 6 starting at 5, for a total
        /// length of 11.
        /// </summary>
        void UpdateCaches() {
            if (points != null) {
                lineSegments.Clear();


                float distance = 0;
                for (int i = 0; i < points.Length - 1; i++) {
                    LineSegment segment = new LineSegment();
                    segment.startPoint = points[i];
                    segment.endPoint = points[i + 1];
                    segment.normalizedDirection = (segment.endPoint - segment.startPoint).normalized;
                    segment.length = Vector2.Distance(segment.startPoint, segment.endPoint);
                    segment.startDistance = distance;

                    lineSegments.Add(segment);

                    distance += segment.length;
                }
            }
            else {
                lineSegments.Clear();
            }

            float totalDistance = 0;
            for (int i = 0; i < lineSegments.Count; i++) {
                totalDistance += lineSegments[i].length;
            }
            length = totalDistance;
        }

        /// <summary>
        /// Finds the segment whose span contains the distance and walks along it from its start; a
        /// distance exactly on a shared corner picks the earlier segment. On the example path, 7
        /// lands on the second segment at (3,6), and 12, which is past the end, extends the last
        /// segment to (3,11). Negative distances log an error and extend backward from the first
        /// point.
        /// </summary>
        Vector2 GetPoint(float distanceFromOrigin) {
            if (points == null || points.Length == 1)
                Debug.LogError("points empty");

            if (distanceFromOrigin < 0)
                Debug.LogError("(distanceFromOrigin < 0f)");

            //negative distances extend back beyond the origin
            if (distanceFromOrigin >= 0) {
                int line = -1;
                if (distanceFromOrigin > length) {
                    line = lineSegments.Count - 1;
                }
                else {
                    for (int i = 0; i < lineSegments.Count; i++) {
                        if (lineSegments[i].startDistance <= distanceFromOrigin && lineSegments[i].startDistance + lineSegments[i].length >= distanceFromOrigin) {
                            line = i;
                            break;
                        }
                    }
                }
                return lineSegments[line].startPoint + lineSegments[line].normalizedDirection * (distanceFromOrigin - lineSegments[line].startDistance);
            }
            else {
                return lineSegments[0].startPoint - lineSegments[0].normalizedDirection * Mathf.Abs(distanceFromOrigin - lineSegments[0].startDistance);
            }
        }

        void LateUpdate()
        {
            if (!isOn)
                return;

            AddRemoveCircles();
            MoveCircles();
        }

        void MoveCircles()
        {
            foreach (AimLineCircle circle in aimLineCircles)
            {
                // Every dot advances by the same amount, so the list stays sorted by distance,
                // which AddRemoveCircles relies on.
                circle.distanceFromOrigin += circleSpeed * Time.deltaTime;

                Vector2 point = GetPoint(circle.distanceFromOrigin);
                circle.transform.position = point;

                // r is the distance over the total length. Up to r = 0.5 a dot is opaque; beyond
                // that, alpha falls linearly to 0.25 at r = 1. For example, r = 0.75 gives 1 - 0.5
                // × 0.75 = 0.625.
                float relativeDistance = circle.distanceFromOrigin / length;
                float minRDFade = 0.5f;
                float fadeRange = 0.75f;

                if (relativeDistance > minRDFade)
                {
                    Color color = circle.spriteRenderer.color;
                    color.a = 1 - ((relativeDistance - minRDFade) / (1f - minRDFade)) * fadeRange;
                    circle.spriteRenderer.color = color;
                }
                else {
                    Color color = circle.spriteRenderer.color;
                    color.a = 1f;
                    circle.spriteRenderer.color = color;
                }
            }
        }

        void AddRemoveCircles()
        {
            // With no path, every dot goes back to the pool and the aim line sound is stopped.
            if (points == null || points.Length == 0) {
                //clean up circles
                foreach (AimLineCircle circle in aimLineCircles)
                    PoolManager.PoolObject(circle);
                aimLineCircles.Clear();

                //stop the aim line sound when turned off
                AudioManager.instance.StopSoundEffect(aimLineSFXPlayingID);
                aimLineSFXPlayingID = -1;
                return;
            }

            // The first fill places floor(length / spacing) + 1 dots at 0, spacing, 2 × spacing
            // and so on. A length of 11 with a spacing of 0.5 gives 23 dots, the last one at
            // exactly 11.
            if (aimLineCircles.Count == 0)
            {
                //add new circles
                int circleCount = (int)(length / distanceBetweenCircles) + 1;
                for (int i = 0; i < circleCount; i++)
                {
                    AimLineCircle circle = GetCircle();

                    circle.distanceFromOrigin = distanceBetweenCircles * i;
                    aimLineCircles.Add(circle);

                    Vector2 point = GetPoint(circle.distanceFromOrigin);
                    circle.transform.position = point;
                }
            }
            else {
                //fill the gap at the far end
                if (lastCircle.distanceFromOrigin + distanceBetweenCircles <= length) {
                    // When the path extends past the last dot by at least one spacing, new dots
                    // are appended outward from the last dot's distance to cover it.
                    float smallestLength = lastCircle.distanceFromOrigin;
                    int circleCount = (int)((length - lastCircle.distanceFromOrigin) / distanceBetweenCircles) + 1;
                    for (int i = 0; i < circleCount; i++)
                    {
                        AimLineCircle circle = GetCircle();

                        circle.distanceFromOrigin = smallestLength + distanceBetweenCircles * i;
                        aimLineCircles.Add(circle);

                        Vector2 point = GetPoint(circle.distanceFromOrigin);
                        circle.transform.position = point;
                    }
                }

                //remove extra circles from the far end
                for (int i = aimLineCircles.Count - 1; i >= 0; i--)
                {
                    // Scans from the far end and stops at the first dot still within length, since
                    // the list is ordered by distance. Dots that have moved past the end, or that
                    // lie beyond a shortened path, go back to the pool.
                    AimLineCircle circle = aimLineCircles[i];
                    if (circle.distanceFromOrigin > length)
                    {
                        aimLineCircles.RemoveAt(i);
                        PoolManager.PoolObject(circle);
                    }
                    else
                    {
                        break;
                    }
                }

                //handle extra circles on the near end
                while (firstCircle != null && firstCircle.distanceFromOrigin - distanceBetweenCircles >= 0) {
                    // As dots flow forward, a gap opens at the start. Each time the first dot is a
                    // full spacing or more from 0, a new dot is inserted one spacing behind it, so
                    // new dots appear at the origin.
                    AimLineCircle circle = GetCircle();

                    circle.distanceFromOrigin = firstCircle.distanceFromOrigin - distanceBetweenCircles;
                    aimLineCircles.Insert(0, circle);

                    Vector2 point = GetPoint(circle.distanceFromOrigin);
                    circle.transform.position = point;
                }
            }
        }

        AimLineCircle GetCircle() {
            AimLineCircle circle = PoolManager.GetInstance(circlePrefab).GetComponent<AimLineCircle>();
            // Every dot shares circleMaterialInstance, so setting color tints all of them at once.
            circle.spriteRenderer.material = circleMaterialInstance;
            circle.transform.localScale = Vector3.one;
            circle.transform.localRotation = Quaternion.identity;

            Color color = circle.spriteRenderer.color;
            // Pooled dots may come back faded by MoveCircles, so alpha is reset to opaque.
            color.a = 1f;
            circle.spriteRenderer.color = color;

            return circle;
        }
    }
}
