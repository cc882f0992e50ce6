/*
 * Produces a polyline vertex array straight from the control points, optionally transformed by a
 * matrix. For closed curves, Build temporarily appends the first point so the last vertex returns
 * to the start, then removes it again so the stored points are left as they were.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Creates a curve with no interpoloation (straight lines only).
/// </summary>
public class CurveLinear : Curve
{
    public CurveLinear() : base()
    { }

    public CurveLinear(Curve other) : base(other)
    { }

    public override Vector3[] Build(Matrix4x4? transform)
	{
		bool addedLastPoint = false;
		if (isClosed && (controlPointCount >= 1))
		{
			addedLastPoint = true;
			AddControlPoint(GetControlPoint(0));
		}

		Vector3[] vertices = null;
		if (transform.HasValue)
		{
			vertices = new Vector3[controlPointCount];
			for (int i = 0; i < controlPointCount; ++i)
			{
				vertices[i] = transform.Value.MultiplyPoint(GetControlPoint(i));
			}
		}
		else
		{
			vertices = controlPoints.ToArray();
		}

		if (addedLastPoint)
		{
			RemoveAt(controlPointCount-1);
		}
		return vertices;
	}
}
