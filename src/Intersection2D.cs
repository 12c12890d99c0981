using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where circles and rectangles of the game's plane meet.
/// </summary>
public static class Intersection2D
{
    #region Public methods

    /// <summary>
    /// The points where the circle crosses the rectangle's edges, edge by edge in the order of
    /// Rectangle2D.ToCorners (bottom, right, top, left). A point where the circle only touches an
    /// edge is given once; a corner on the circle may appear for both of its edges.
    /// </summary>
    public static Vector2[] GetIntersectionPoints(Circle2D circle, Rectangle2D rectangle)
    {
        List<Vector2> points = new List<Vector2>();
        Vector2[] corners = rectangle.ToCorners();
        for (int i = 0; i < corners.Length; i++)
        {
            AddSegmentIntersections(circle, corners[i], corners[(i + 1) % corners.Length], points);
        }
        return points.ToArray();
    }

    /// <summary>
    /// True when an edge of the rectangle passes through the circle's disc (a rectangle wholly
    /// inside the circle too). A circle wholly inside the rectangle does not count: callers test
    /// that with Rectangle2D.ContainsPoint.
    /// </summary>
    public static bool Intersects(Rectangle2D rectangle, Circle2D circle)
    {
        Vector2[] corners = rectangle.ToCorners();
        for (int i = 0; i < corners.Length; i++)
        {
            Vector2 a = corners[i];
            Vector2 b = corners[(i + 1) % corners.Length];
            if (DistanceToSegment(circle.Center, a, b) <= circle.Radius)
            {
                return true;
            }
        }
        return false;
    }

    #endregion Public methods

    #region Private methods

    private static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lengthSquared = ab.sqrMagnitude;
        float t = lengthSquared > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / lengthSquared) : 0f;
        return (a + t * ab - point).magnitude;
    }

    /// <summary>
    /// Solves |a + t(b - a) - c| = r for t in [0, 1].
    /// </summary>
    private static void AddSegmentIntersections(Circle2D circle, Vector2 a, Vector2 b, List<Vector2> points)
    {
        Vector2 d = b - a;
        Vector2 f = a - circle.Center;
        float qa = Vector2.Dot(d, d);
        if (qa <= 0f)
        {
            return;
        }

        float qb = 2f * Vector2.Dot(f, d);
        float qc = Vector2.Dot(f, f) - circle.Radius * circle.Radius;
        float discriminant = qb * qb - 4f * qa * qc;
        if (discriminant < 0f)
        {
            return;
        }

        float root = Mathf.Sqrt(discriminant);
        float t1 = (-qb - root) / (2f * qa);
        float t2 = (-qb + root) / (2f * qa);
        if (t1 >= 0f && t1 <= 1f)
        {
            points.Add(a + t1 * d);
        }
        if (t2 != t1 && t2 >= 0f && t2 <= 1f)
        {
            points.Add(a + t2 * d);
        }
    }

    #endregion Private methods
}
