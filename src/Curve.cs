using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All curves will inherit from this class
/// </summary>
public abstract class Curve
{
	/// <summary>
	/// Maximum number of control points
	/// </summary>
	public const int MAX_CONTROL_POINTS = 256;

	/// <summary>
	/// Control point ids are list indexes, so a removal shifts the ids of all points after it.
	/// </summary>
	private List<Vector3> m_controlPoints;

	public Curve()
	{
		// 256 is only the starting capacity, and more points can still be added.
		this.m_controlPoints = new List<Vector3>(MAX_CONTROL_POINTS);
		this.isClosed = false;
	}

	public Curve(Curve other)
	{
		// Copies the list so the two curves don't share their points.
		m_controlPoints = new List<Vector3>(other.m_controlPoints);
		isClosed = other.isClosed;
	}

	/// <summary>
	/// The current control points as an IEnumerable
	/// </summary>
	public IEnumerable<Vector3> controlPoints { get { return m_controlPoints; } }

	public int controlPointCount { get { return m_controlPoints.Count; } }
	public bool isClosed { get; set; }

	/// <summary>
	/// Add a point to the curve
	/// </summary>
	/// <param name="point">3d point to be added to the curve</param>
	/// <returns>The internal id of the new control point</returns>
	public int AddControlPoint(Vector3 point)
	{
		// The returned id is the index the point gets when it is appended.
		int id = m_controlPoints.Count;
		m_controlPoints.Add(point);
		return id;
	}

	public void SetControlPoint(int idx, Vector3 point)
	{
		m_controlPoints[idx] = point;
	}

	/// <summary>
	/// Replaces the currently-stored control point list with another list.
	/// </summary>
	/// <param name="points">The new control point list</param>
	public void SetControlPoints(IEnumerable<Vector3> points)
	{
		// Takes a copy of the given points, so later changes to the source don't affect the curve.
		m_controlPoints = points.ToList();
	}

	/// <summary>
	/// Retrieves a control point at the given index
	/// </summary>
	/// <param name="index">The index of the control point to be returned</param>
	/// <returns>The control point in 3d space</returns>
	public Vector3 GetControlPoint(int index)
	{
		return m_controlPoints[index];
	}

	/// <summary>
	///  Removes the control point at the given index
	/// </summary>
	/// <param name="index">index of the control point to be removed</param>
	public void RemoveAt(int index)
	{
		m_controlPoints.RemoveAt(index);
	}

	/// <summary>
	/// Removes all control points from the curve
	/// </summary>
	public void Clear()
	{
		m_controlPoints.Clear();
	}

	/// <summary>
	/// Constructs the vertex data for a curve.
	/// The vertex data varies depending on curve selected.
	/// </summary>
	/// <param name="transform">A transform matrix to be applied to the vertex data.</param>
	/// <returns>The vertex buffer</returns>
	public abstract Vector3[] Build(Matrix4x4? transform);
}
