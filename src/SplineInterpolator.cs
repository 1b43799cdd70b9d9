using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hermite (Catmull-Rom style) spline through timed nodes. nodes[0] and the last node are control
/// points only: the path runs from nodes[1] at time 0 to nodes[Count - 2]. Evaluation keeps no
/// state, so several aircraft can share one interpolator.
/// </summary>
public class SplineInterpolator
{
    /// <summary>
    /// A point the path passes through exactly at Time.
    /// </summary>
    public struct Node
    {
        public Vector3 Point;
        public float Time;

        public Node(Vector3 point, float time)
        {
            Point = point;
            Time = time;
        }
    }

    public readonly List<Node> nodes = new List<Node>();

    private eWrapMode _wrapMode;

    /// <summary>
    /// Replaces the nodes with points. AUTO adds a control point at each end, mirrored through the
    /// end point; AUTOCLOSED closes the path back to the first point and takes the wrapped
    /// neighbours as control points; EXPLICIT takes the first and last points as the control
    /// points. A node's time is the distance along the points from the path start, so nodes[1] is
    /// at 0 and nodes[0] before it. Needs two points (four for EXPLICIT), else leaves no nodes.
    /// </summary>
    public void Setup(Vector3[] points, eEndPointsMode endPointsMode, eWrapMode wrapMode)
    {
        _wrapMode = wrapMode;
        nodes.Clear();
        int n = points.Length;
        int minimum = endPointsMode == eEndPointsMode.EXPLICIT ? 4 : 2;
        if (n < minimum)
        {
            Debug.LogError("Spline needs at least " + minimum + " points, got " + n);
            return;
        }

        var path = new List<Vector3>(points);
        if (endPointsMode == eEndPointsMode.AUTO)
        {
            path.Insert(0, 2f * points[0] - points[1]);
            path.Add(2f * points[n - 1] - points[n - 2]);
        }
        else if (endPointsMode == eEndPointsMode.AUTOCLOSED)
        {
            path.Insert(0, points[n - 1]);
            path.Add(points[0]);
            path.Add(points[1]);
        }

        float time = -Vector3.Distance(path[0], path[1]);
        for (int i = 0; i < path.Count; i++)
        {
            if (i > 0)
            {
                time += Vector3.Distance(path[i - 1], path[i]);
            }
            nodes.Add(new Node(path[i], time));
        }
    }

    /// <summary>
    /// Position on the path at time t. Outside the path's time range ONCE clamps to the end points
    /// and LOOP wraps around, so the end time itself still gives the last point. Zero when there
    /// are no nodes.
    /// </summary>
    public Vector3 GetHermiteAtTime(float t)
    {
        if (nodes.Count < 4)
        {
            return Vector3.zero;
        }

        int last = nodes.Count - 2;
        float start = nodes[1].Time;
        float end = nodes[last].Time;
        if (t < start || t > end)
        {
            t = _wrapMode == eWrapMode.LOOP && end > start
                ? start + Mathf.Repeat(t - start, end - start)
                : Mathf.Clamp(t, start, end);
        }

        int i = 1;
        while (i < last - 1 && t >= nodes[i + 1].Time)
        {
            i++;
        }

        Node p1 = nodes[i];
        Node p2 = nodes[i + 1];
        float h = p2.Time - p1.Time;
        if (h <= 0f)
        {
            return p2.Point;
        }

        float s = (t - p1.Time) / h;
        float s2 = s * s;
        float s3 = s2 * s;
        Vector3 m1 = Tangent(nodes[i - 1], p2) * h;
        Vector3 m2 = Tangent(p1, nodes[i + 2]) * h;
        return (2f * s3 - 3f * s2 + 1f) * p1.Point + (s3 - 2f * s2 + s) * m1
            + (3f * s2 - 2f * s3) * p2.Point + (s3 - s2) * m2;
    }

    /// <summary>
    /// Velocity at the node between before and after: their difference over the time between them.
    /// </summary>
    private static Vector3 Tangent(Node before, Node after)
    {
        float dt = after.Time - before.Time;
        return dt > 0f ? (after.Point - before.Point) / dt : Vector3.zero;
    }
}
