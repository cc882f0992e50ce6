/*
 * Keeps a LineRenderer's vertices on a list of transforms, both in play mode and in the editor:
 * every Update switches it to world space and copies each point's world position in list order.
 * The context menu action refills the list with this object's direct children in sibling order.
 */
using UnityEngine;

namespace LansaRex {
[RequireComponent(typeof(LineRenderer))]
[ExecuteInEditMode]
public class LineRendererFromTransforms : MonoBehaviour
{
	#region variables

	LineRenderer m_cachedLineRenderer;

	[SerializeField]
	Transform[] m_Points = new Transform[0];

	public LineRenderer cachedLineRenderer
	{
		get
		{
			if (m_cachedLineRenderer == null)
			{
				m_cachedLineRenderer = GetComponent<LineRenderer>();
			}
			return m_cachedLineRenderer;
		}
	}

	public Transform[] Points
	{
		get
		{
			return m_Points;
		}
	}

	#endregion
	
	#region MonoBehaviour methods

	/// <summary>
	/// Every entry in m_Points must be assigned, since each one's position is read.
	/// </summary>
	void Update()
	{
		cachedLineRenderer.useWorldSpace = true;
		cachedLineRenderer.positionCount = m_Points.Length;

		for (int i = 0; i < m_Points.Length; ++i)
		{
			cachedLineRenderer.SetPosition(i, m_Points[i].position);
		}
	}
	#endregion
	
	#region private methods

	[ContextMenu("Use Children As Points")]
	void UseChildrenAsPoints()
	{
		Transform thisTransform = transform;
		m_Points = new Transform[thisTransform.childCount];

		for (int i = 0; i < thisTransform.childCount; ++i)
		{
			m_Points[i] = thisTransform.GetChild(i);
		}
	}
	#endregion

}

}
