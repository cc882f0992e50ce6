/*
 * Hands out spawn points spaced evenly along this object's local right axis, cycling back to the
 * first after the last. Init fixes the spacing and a half-spacing start offset. GetNextSpawnPoint
 * walks a cursor through the positions and, when m_FindFreeSpawnPointUsingPhysics is set, skips
 * points that IsPointFree rejects.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics.Core;

public class SpawnInLine : SpawnManager
{
	#region Fields
	[SerializeField]
	private float m_LineLength;

	[SerializeField]
	private bool m_UseDynamicLenght;
	[SerializeField]
	private Vector2 m_LineLengthRange, m_ItemsRange;

	[SerializeField]
	private bool b_SetOffsetDirectly;

	[SerializeField]
	private float m_PosOffset;

	[SerializeField]
	private Vector3 m_RotOffset;

	private float m_StartOffset;
	private int m_CurrentPos;

	[SerializeField]
	private int DebugSpawnCount = 4;
	#endregion

	#region Constructors
	public SpawnInLine()
	{
		m_LineLength = 10;
		m_LineLengthRange = Vector2.zero;
		m_ItemsRange = Vector2.zero;
		m_RotOffset = Vector3.zero;

		DebugSpawnCount = 4;
	}
	#endregion

	#region Properties
	public float LineLength
	{
		get
		{
			return m_LineLength;
		}
	}
	#endregion

	#region SpawnManager

	public override void Init(int numberOfItems)
	{
		base.Init(numberOfItems);
		
		if(m_UseDynamicLenght)
		{
			// Mathf.Lerp clamps its factor to 0..1. Example: length range (4, 12), items range (2,
			// 6) and 4 items give factor 0.5 and length 8; spacing is then 2 and the start offset
			// 1.
			m_LineLength = Mathf.Lerp(m_LineLengthRange.x, m_LineLengthRange.y, (numberOfItems - m_ItemsRange.x)/(m_ItemsRange.y - m_ItemsRange.x));
		}

		if(!b_SetOffsetDirectly)
		{
			m_PosOffset = m_LineLength / numberOfItems;
		}

		m_StartOffset = m_PosOffset / 2f;
	}

	private Transform GetNextPreferredSpawnPoint(int currentPos, out int newPos)
	{
		var preferredSpawnPoint = new GameObject();
		Transform spawnPosition = preferredSpawnPoint.transform;

		// With a dynamic length the line is centred on this object, so the example's points fall
		// at -3, -1, 1 and 3 along right; otherwise it runs rightwards from the object. newPos
		// wraps modulo m_NumberOfItems.
		spawnPosition.position = transform.position - transform.right * (m_UseDynamicLenght? m_LineLength / 2f : 0) + transform.right * (m_StartOffset + currentPos * m_PosOffset);
		spawnPosition.rotation = transform.rotation * Quaternion.Euler(m_RotOffset);

		Destroy(preferredSpawnPoint);
		newPos = (currentPos + 1) % m_NumberOfItems;
		
		return spawnPosition;
	}

    [ContextMenu("Get Next point")]
    public override Transform GetNextSpawnPoint()
	{
		Transform bestSpawnPosition = GetNextPreferredSpawnPoint(m_CurrentPos, out m_CurrentPos);

		// Tries at most m_NumberOfItems further positions, advancing the cursor each time; when
		// the retry count reaches that number it logs a warning and returns the last point tried.
		if (m_FindFreeSpawnPointUsingPhysics)
		{
			int numTriedPositions = 0;
			while (!IsPointFree(bestSpawnPosition) && numTriedPositions < m_NumberOfItems)
			{
				numTriedPositions++;
				bestSpawnPosition = GetNextPreferredSpawnPoint(m_CurrentPos, out m_CurrentPos);
			}

			if (numTriedPositions == m_NumberOfItems)
			{
				D.CoreWarning("No free spawn point!");
			}
		}

		return bestSpawnPosition;
	}

	/// <summary>
	/// The index is ignored; this simply advances the cursor.
	/// </summary>
	public override Transform GetNextSpawnPoint(int index)
	{
		return GetNextSpawnPoint();
	}

	/// <summary>
	/// Starts from position 0 and leaves m_CurrentPos unchanged.
	/// </summary>
	public List<Transform> GetAllSpawnPoints()
	{
		int curPos = 0;
		List<Transform> spawnPoints = new List<Transform>();

		for (var i = 0; i < m_NumberOfItems; i++)
		{
			spawnPoints.Add(GetNextPreferredSpawnPoint(curPos, out curPos));
		}

		return spawnPoints;
	}

	public override void Reset()
	{
		m_CurrentPos = 0;
	}
	#endregion

	#region Debug
	private void OnDrawGizmos()
	{
		// Previews with DebugSpawnCount rather than Init's count; with a dynamic length it writes
		// m_LineLength, which LineLength then reports.
		int numberOfItems = DebugSpawnCount;

		if(m_UseDynamicLenght)
		{
			m_LineLength = Mathf.Lerp(m_LineLengthRange.x, m_LineLengthRange.y, (numberOfItems - m_ItemsRange.x)/(m_ItemsRange.y - m_ItemsRange.x));
		}

		float posOffset = m_LineLength / numberOfItems;

		if(b_SetOffsetDirectly)
		{
			posOffset = m_PosOffset;
		}

		float offset = posOffset / 2f;

		Vector3 rootPos =  transform.position - transform.right * (m_UseDynamicLenght? m_LineLength / 2f : 0);
		Vector3 end = rootPos + transform.right * (offset + (numberOfItems - 1) * posOffset) - transform.right * (m_UseDynamicLenght? m_LineLength / 2f : 0);

		Gizmos.color = Color.white;
		Gizmos.DrawLine(rootPos, end);

		for (var i = 0; i < numberOfItems; i++)
		{
			Gizmos.color = Color.green;
			Vector3 position = rootPos + transform.right * (offset + i * posOffset);

			Gizmos.DrawSphere(position, 0.6f);
		}
	}
	#endregion
}
