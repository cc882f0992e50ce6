// Stand-in for the outside Triangulator helper: really triangulates a simple polygon (either winding) by ear clipping.
using System.Collections.Generic;
using UnityEngine;

public static class Triangulator
{
    /// <summary>
    /// Returns triangle indices into <paramref name="points"/>, three per triangle, each wound clockwise in the XY plane
    /// (facing -Z, as the engine's front faces do for a mesh seen along +Z). Fewer than three points gives no triangles.
    /// </summary>
    public static int[] Triangulate(List<Vector2> points)
    {
        var result = new List<int>();
        if (points == null || points.Count < 3)
        {
            return result.ToArray();
        }

        int n = points.Count;
        // Work in counter-clockwise order so that an ear is a convex corner (positive cross product).
        var remaining = new List<int>(n);
        if (SignedArea(points) >= 0F)
        {
            for (int i = 0; i < n; i++)
            {
                remaining.Add(i);
            }
        }
        else
        {
            for (int i = n - 1; i >= 0; i--)
            {
                remaining.Add(i);
            }
        }

        int guard = 0;
        int index = 0;
        while (remaining.Count > 3)
        {
            int count = remaining.Count;
            int prev = remaining[(index + count - 1) % count];
            int curr = remaining[index % count];
            int next = remaining[(index + 1) % count];

            if (IsEar(points, remaining, prev, curr, next))
            {
                AddClockwise(result, prev, curr, next);
                remaining.RemoveAt(index % count);
                guard = 0;
                index = index % remaining.Count;
                continue;
            }

            guard++;
            if (guard > count)
            {
                // No ear left (degenerate or self-touching outline): clip the current corner so the loop always ends.
                AddClockwise(result, prev, curr, next);
                remaining.RemoveAt(index % count);
                guard = 0;
                index = index % remaining.Count;
                continue;
            }
            index = (index + 1) % count;
        }

        AddClockwise(result, remaining[0], remaining[1], remaining[2]);
        return result.ToArray();
    }

    // Adds a triangle given counter-clockwise, in clockwise order.
    private static void AddClockwise(List<int> result, int a, int b, int c)
    {
        result.Add(a);
        result.Add(c);
        result.Add(b);
    }

    private static float SignedArea(List<Vector2> points)
    {
        float area = 0F;
        for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
        {
            area += points[j].x * points[i].y - points[i].x * points[j].y;
        }
        return area * 0.5F;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private static bool IsEar(List<Vector2> points, List<int> remaining, int prev, int curr, int next)
    {
        Vector2 a = points[prev];
        Vector2 b = points[curr];
        Vector2 c = points[next];
        if (Cross(a, b, c) <= Mathf.Epsilon)
        {
            return false;
        }

        for (int i = 0; i < remaining.Count; i++)
        {
            int other = remaining[i];
            if (other == prev || other == curr || other == next)
            {
                continue;
            }
            Vector2 p = points[other];
            if (p == a || p == b || p == c)
            {
                continue;
            }
            if (Cross(a, b, p) >= 0F && Cross(b, c, p) >= 0F && Cross(c, a, p) >= 0F)
            {
                return false;
            }
        }
        return true;
    }
}
