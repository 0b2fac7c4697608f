// Stand-in for the BezierCurve component (Bezier Curve Editor asset): a path of cubic Bézier segments.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    // World points: anchor, control, control, anchor, control, control, anchor...; segment i uses points[3i..3i+3].
    public List<Vector3> points = new List<Vector3>();

    // Positions sampled per segment for the step-by-step list.
    public int resolution = 30;

    List<Vector3> m_positions;

    public Vector3 GetPointAt(float t)
    {
        int segments = (points.Count - 1) / 3;
        if (segments < 1)
        {
            return points.Count > 0 ? points[0] : Vector3.zero;
        }
        float f = Math.Clamp(t, 0f, 1f) * segments;
        int i = Math.Min((int)f, segments - 1);
        return Cubic(points[3 * i], points[3 * i + 1], points[3 * i + 2], points[3 * i + 3], f - i);
    }

    public int GetMaxLengthPositonsList()
    {
        m_positions = new List<Vector3>();
        int count = Math.Max((points.Count - 1) / 3, 1) * resolution;
        for (int i = 0; i <= count; i++)
        {
            m_positions.Add(GetPointAt((float)i / count));
        }
        return m_positions.Count;
    }

    public Vector3 GetPointFromList(int index)
    {
        if (m_positions == null)
        {
            GetMaxLengthPositonsList();
        }
        return m_positions[Math.Clamp(index, 0, m_positions.Count - 1)];
    }

    static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}
