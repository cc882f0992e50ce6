using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Creates a curve with catmull interpoloation between control points.
/// </summary>
public class CurveSpline : Curve
{
    /// <summary>
    /// Reused between builds to avoid allocating. Each Build clears it first.
    /// </summary>
    private List<Vector3> m_knots = new List<Vector3>(MAX_CONTROL_POINTS);

    public CurveSpline() : base()
    {
        // One segment per span gives one vertex per knot.
        numSegments = 1;
    }

    public CurveSpline(Curve other) : base(other)
    {
        CurveSpline otherSpline = other as CurveSpline;
        if (otherSpline != null)
        {
            this.numSegments = otherSpline.numSegments;
        }
        else
        {
            numSegments = 1;
        }
    }

    public int numSegments { get; set; }

	public override Vector3[] Build(Matrix4x4? transform)
	{
        m_knots.Clear();
        if (transform.HasValue)
		{
            for (int i=0; i<controlPointCount; ++i)
            {
                m_knots.Add(transform.Value.MultiplyPoint(GetControlPoint(i)));
            }
		}
		else
		{
            for (int i = 0; i < controlPointCount; ++i)
            {
                m_knots.Add(GetControlPoint(i));
            }
		}

        Vector3[] vector3BufferData = GenerateVerts(m_knots, numSegments, isClosed);
        return vector3BufferData;
	}

	/// <summary>
	/// Generates vertex buffer data for a Catmull curve given an IList of Vector2 points.
	/// </summary>
	/// <param name="knots">A stored list of points used to create curve.</param>
	/// <param name="numSegments">The number of curve segments.</param>
	/// <param name="isClosed">A has the curve been closed.</param>
	/// <returns>A list of points from the knots that generate a curve.</returns>
    public static Vector2[] GenerateVerts(IList<Vector2> knots, int numSegments, bool isClosed)
    {
        int numKnots = knots.Count;

        // Spans between knots. Closing the curve adds the span from the last knot back to the
        // first.
        int effectiveCount = numKnots - 1;
        if (isClosed)
        {
            effectiveCount++;
        }
        float fractionalSubSegment = 1.0f / numSegments;
        // For example, 4 knots, open, with 10 segments gives 3*10+1 = 31 vertices. Closed, it
        // gives 41.
        int totalVerticies = (effectiveCount * numSegments) + 1;

        int destIndex = 0;

        Vector2[] bufferData = new Vector2[totalVerticies];
        // Needs at least one knot because index 0 is read. numSegments must be above 0.
        Vector2 prevKnot = knots[Clamp_idx(-1, isClosed, numKnots)];
        Vector2 currentKnot = knots[0];
        Vector2 nextKnot = knots[Clamp_idx(1, isClosed, numKnots)];

        for (int i = 0; i < effectiveCount; i++)
        {
            // Open curves repeat the end knots, and closed curves wrap around to the start.
            Vector2 futureKnot = knots[Clamp_idx(i + 2, isClosed, numKnots)];
            Vector4 v0, v1, v2, v3;
            ComputeCatmullWeights(out v0, out v1, out v2, out v3, prevKnot, currentKnot, nextKnot, futureKnot);

            float sub = 0;
            for (int j = 0; j < numSegments; j++)
            {
                bufferData[destIndex++] = Interpolate(sub, v0, v1, v2, v3);
                sub += fractionalSubSegment;
            }

            //shuffle 'em down
            prevKnot = currentKnot;
            currentKnot = nextKnot;
            nextKnot = futureKnot;
        }

        //last vertex
        bufferData[totalVerticies - 1] = isClosed ? bufferData[0] : knots[numKnots - 1];

        //we're done;
        return bufferData;
    }

	/// <summary>
	/// Generates vertex buffer data for a Catmull curve given an IList of Vector3 points.
	/// </summary>
	/// <param name="knots">A stored list of points used to create curve.</param>
	/// <param name="numSegments">The number of curve segments.</param>
	/// <param name="isClosed">A has the curve been closed.</param>
	/// <returns>A list of points from the knots that generate a curve.</returns>
    public static Vector3[] GenerateVerts(IList<Vector3> knots, int numSegments, bool isClosed)
    {
        int numKnots = knots.Count;

        // Same layout as the Vector2 overload.
        int effectiveCount = numKnots - 1;
        if (isClosed)
        {
            effectiveCount++;
        }
        float fractionalSubSegment = 1.0f / numSegments;
        int totalVerticies = (effectiveCount * numSegments) + 1;

        int destIndex = 0;

        Vector3[] bufferData = new Vector3[totalVerticies];
        Vector3 prevKnot = knots[Clamp_idx(-1, isClosed, numKnots)];
        Vector3 currentKnot = knots[0];
        Vector3 nextKnot = knots[Clamp_idx(1, isClosed, numKnots)];

        for (int i = 0; i < effectiveCount; i++)
        {
            Vector3 futureKnot = knots[Clamp_idx(i + 2, isClosed, numKnots)];
            Vector4 v0, v1, v2, v3;
            ComputeCatmullWeights(out v0, out v1, out v2, out v3, prevKnot, currentKnot, nextKnot, futureKnot);

            float sub = 0;
            for (int j = 0; j < numSegments; j++)
            {
                bufferData[destIndex++] = Interpolate(sub, v0, v1, v2, v3);
                sub += fractionalSubSegment;
            }

            //shuffle 'em down
            prevKnot = currentKnot;
            currentKnot = nextKnot;
            nextKnot = futureKnot;
        }

        //last vertex
        bufferData[totalVerticies - 1] = isClosed ? bufferData[0] : knots[numKnots - 1];

        //we're done;
        return bufferData;
    }

	/// <summary>
	/// Generates vertex buffer data for a Catmull curve given an IList of Vector4 points.
	/// </summary>
	/// <param name="knots">A stored list of points used to create curve.</param>
	/// <param name="numSegments">The number of curve segments.</param>
	/// <param name="isClosed">A has the curve been closed.</param>
	/// <returns>A list of points from the knots that generate a curve.</returns>
    public static Vector4[] GenerateVerts(IList<Vector4> knots, int numSegments, bool isClosed)
    {
        int numKnots = knots.Count;

        // Same layout as the Vector2 overload.
        int effectiveCount = numKnots - 1;
        if (isClosed)
        {
            effectiveCount++;
        }
        float fractionalSubSegment = 1.0f / numSegments;
        int totalVerticies = (effectiveCount * numSegments) + 1;

        int destIndex = 0;

        Vector4[] bufferData = new Vector4[totalVerticies];
        Vector4 prevKnot = knots[Clamp_idx(-1, isClosed, numKnots)];
        Vector4 currentKnot = knots[0];
        Vector4 nextKnot = knots[Clamp_idx(1, isClosed, numKnots)];

        for (int i = 0; i < effectiveCount; i++)
        {
            Vector4 futureKnot = knots[Clamp_idx(i + 2, isClosed, numKnots)];
            Vector4 v0, v1, v2, v3;
            ComputeCatmullWeights(out v0, out v1, out v2, out v3, prevKnot, currentKnot, nextKnot, futureKnot);

            float sub = 0;
            for (int j = 0; j < numSegments; j++)
            {
                bufferData[destIndex++] = Interpolate(sub, v0, v1, v2, v3);
                sub += fractionalSubSegment;
            }

            //shuffle 'em down
            prevKnot = currentKnot;
            currentKnot = nextKnot;
            nextKnot = futureKnot;
        }

        //last vertex
        bufferData[totalVerticies - 1] = isClosed ? bufferData[0] : knots[numKnots - 1];

        //we're done;
        return bufferData;
    }

    /// <summary>
    /// Wraps by one knot count below zero, which is enough for the -1 offset used here.
    /// </summary>
    private static int Clamp_idx(int segment, bool isClosed, int knotCount)
    {
        if (segment < 0)
        {
            if (isClosed)
            {
                segment += knotCount;
            }
            else
            {
                segment = 0;
            }
        }
        else if (segment >= knotCount)
        {
            if (isClosed)
            {
                segment %= knotCount;
            }
            else
            {
                segment = knotCount - 1;
            }
        }
        return segment;
    }

    private static void ComputeCatmullWeights(out Vector4 a, out Vector4 b, out Vector4 c, out Vector4 d, Vector4 p0, Vector4 p1, Vector4 p2, Vector4 p3)
    {
        // These are the Catmull-Rom coefficients for the span from p1 to p2, where t=0 gives p1
        // and t=1 gives p2.
        a = 0.5f * (2 * p1);
        b = 0.5f * (p2 - p0);
        c = 0.5f * (2 * p0 - 5 * p1 + 4 * p2 - p3);
        d = 0.5f * (-p0 + 3 * p1 - 3 * p2 + p3);
    }

    private static Vector4 Interpolate(float t, Vector4 a, Vector4 b, Vector4 c, Vector4 d)
    {
        Vector4 value = (a + (b * t) + (c * t * t) + (d * t * t * t));
        return value;
    }
}
