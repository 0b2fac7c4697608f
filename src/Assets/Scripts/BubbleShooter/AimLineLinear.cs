/*
 * Shows the inherited aim path with several LineRenderers, with objects that walk along it, and
 * with markers at its end. Each Update reads points. Every WalkingObject advances segment by
 * segment, endObjects move to the last point, and the end emitter's start rotation follows the
 * final segment. An empty path parks walkers and markers at -1000 on every axis. The lines are
 * then reshaped so that paths of two to four points fill five positions. SetColorMask takes each
 * line's gradient from the LineRenderGradientMatcher fetched beside that line in Awake.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

public class AimLineLinear : AimLine
{
    public WalkingObject[] walkingObjects = new WalkingObject[0];
    public Transform[] endObjects = new Transform[2];
    public ParticleSystem endEmitter;
    public LineRenderer[] lines = new LineRenderer[3];

    private LineRenderGradientMatcher[] lineGrades;
    ParticleSystem.MainModule main;

    /// <summary>
    /// Walking state kept between frames: nextPoint indexes the point being walked toward, position
    /// is the distance covered on the current segment, and speed is in world units per second.
    /// </summary>
    [System.Serializable]
    public class WalkingObject
    {
        public Transform transform;
        public bool reverse;
        public float speed = 1f;
        [HideInInspector]
        public int nextPoint;
        [HideInInspector]
        public float position;
    }

    void Awake()
    {
        base.Awake();

        lineGrades = new LineRenderGradientMatcher[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            lineGrades[i] = lines[i].GetComponent<LineRenderGradientMatcher>();
        }

        if (endEmitter != null)
        {
            main = endEmitter.main;
        }

    }

    void Update()
    {
        if (points.Length > 0)
        {
            for (int i = 0; i < walkingObjects.Length; i++)
            {
                // A reversed walker uses a reversed copy of points, allocated anew every frame.
                Vector3[] currentPoints = points;

                if (walkingObjects[i].reverse)
                {
                    currentPoints = new Vector3[points.Length];
                    for (int j = 0; j < points.Length; j++)
                    {
                        currentPoints[j] = points[points.Length - 1 - j];
                    }
                }

                if (walkingObjects[i].nextPoint >= currentPoints.Length)
                    walkingObjects[i].nextPoint = 0;

                // A nextPoint of 0 means a fresh lap, so the walker snaps to the first point and
                // targets the second.
                if (walkingObjects[i].nextPoint == 0)
                {
                    walkingObjects[i].transform.position = currentPoints[0];
                    walkingObjects[i].nextPoint++;
                }

                // Once the covered distance reaches the segment's length, the walker moves to the
                // next segment; any distance past the corner is dropped.
                if (walkingObjects[i].position >= (currentPoints[walkingObjects[i].nextPoint] - currentPoints[walkingObjects[i].nextPoint - 1]).magnitude)
                {
                    walkingObjects[i].nextPoint++;
                    walkingObjects[i].position = 0;
                }

                if (walkingObjects[i].nextPoint >= currentPoints.Length)
                    walkingObjects[i].nextPoint = 0;

                if (walkingObjects[i].nextPoint != 0)
                {
                    Vector3 dir = (currentPoints[walkingObjects[i].nextPoint] - currentPoints[walkingObjects[i].nextPoint - 1]).normalized;
                    walkingObjects[i].position += Time.deltaTime * walkingObjects[i].speed;
                    // Example: on a segment from (0,0) to (4,0) with speed 2, position is 1 after
                    // 0.5 s, so the walker sits at (1,0).
                    walkingObjects[i].transform.position = currentPoints[walkingObjects[i].nextPoint - 1] + dir * walkingObjects[i].position;
                }
            }

            for (int i = 0; i < endObjects.Length; i++)
            {
                endObjects[i].position = points[points.Length - 1];
            }

            if (endEmitter != null)
            {
                // Takes the angle in degrees between +x and the vector from the end back to the
                // previous point, subtracts 90, and converts to radians. A previous point straight
                // below the end gives 90 - 90 = 0. This needs at least two points.
                main.startRotation = (Vector3.Angle(Vector3.right, points[points.Length - 2] - points[points.Length - 1]) - 90) * Mathf.Deg2Rad;
            }

        }
        else
        {

            for (int i = 0; i < walkingObjects.Length; i++)
            {
                walkingObjects[i].nextPoint = 0;
                walkingObjects[i].position = 0;
                // Walkers are parked far out of view rather than disabled, and their progress is
                // reset so the walk restarts at the path start when points return.
                walkingObjects[i].transform.position = Vector3.one * -1000;
            }

            for (int i = 0; i < endObjects.Length; i++)
            {
                endObjects[i].position = Vector3.one * -1000;
            }
        }

        // updatedPoints is the same array as points, so the z writes below change points itself.
        // Line i gets z = -86 + 0.1 × i, and the last line's value is what remains.
        Vector3[] updatedPoints = points;
        for (int i = 0; i < lines.Length; i++)
        {
            for (int j = 0; j < updatedPoints.Length; j++)
            {
                updatedPoints[j] = new Vector3(updatedPoints[j].x, updatedPoints[j].y, i * 0.1f + -86);
            }

            // The zero fill and the SetPosition(4, ...) calls below treat every line as five
            // positions, so shorter paths are padded and no stale positions remain.
            lines[i].SetPositions(new Vector3[]{
            Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
            });
            lines[i].SetPositions(updatedPoints);
            if (updatedPoints.Length == 4)
                lines[i].SetPosition(4, updatedPoints[3]);
            // For three points, the corners go to slots 0, 2 and 4 and the segment midpoints to
            // slots 1 and 3.
            if (updatedPoints.Length == 3)
            {
                lines[i].SetPosition(4, updatedPoints[2]);
                lines[i].SetPosition(3, updatedPoints[1] + (updatedPoints[2] - updatedPoints[1]) * 0.5f);
                lines[i].SetPosition(2, updatedPoints[1]);
                lines[i].SetPosition(1, updatedPoints[0] + (updatedPoints[1] - updatedPoints[0]) * 0.5f);
            }
            // For two points, the slots sit at 0, 20, 50, 80 and 100 percent along the segment;
            // for example, (0,0) to (10,0) gives x of 0, 2, 5, 8 and 10.
            if (updatedPoints.Length == 2)
            {
                lines[i].SetPosition(4, updatedPoints[1]);
                lines[i].SetPosition(3, updatedPoints[0] + (updatedPoints[1] - updatedPoints[0]) * 0.8f);
                lines[i].SetPosition(2, updatedPoints[0] + (updatedPoints[1] - updatedPoints[0]) * 0.5f);
                lines[i].SetPosition(1, updatedPoints[0] + (updatedPoints[1] - updatedPoints[0]) * 0.2f);
            }
        }
    }

    public override void SetColorMask(BubbleColorMask targetColor)
    {
        currentBubbleColorMask = targetColor;
        for (int i = 0; i < lines.Length; i++)
        {
            // A mask with no gradient on a given line leaves that line's current gradient in
            // place.
            if (lineGrades[i].gradientPairsDict.ContainsKey(currentBubbleColorMask))
            {
                lines[i].colorGradient = lineGrades[i].gradientPairsDict[currentBubbleColorMask].m_unityGradient;
            }
        }
    }
}
