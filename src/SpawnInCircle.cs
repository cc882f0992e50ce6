/*
 * Places spawn points evenly on a horizontal circle around the world origin, or around this object
 * when b_UseSpawnerPosition is set. Init divides the full turn by the item count and sets the
 * start angle from m_Offset. Each GetNextSpawnPoint call returns the point at the current angle
 * and advances it.
 */
using UnityEngine;
using Frantics.Core;

[ExecuteInEditMode]
public class SpawnInCircle : SpawnManager
{
	#region Fields
	[SerializeField]
	private float m_SpawnRadius = 10;

	[SerializeField]
	private float m_SpawnPositionRadius = 0.5f;

	[SerializeField]
	private float m_Offset = 0;

	[SerializeField]
	private bool b_FaceOutwards = false;

	[SerializeField]
	private bool b_UseSpawnerPosition = false;

	[SerializeField]
	[Tooltip("Enabling this will assure that a specific spawn point will always correspond to a given index.")]
	private bool b_UseSpecificIndexPositions = false;
		
	/// <summary>
	/// Angle 0 points along +Z, since x uses sin and z uses cos.
	/// </summary>
	private float m_AngleDelta = 0;
	private float m_CurAngle = 0;
	#endregion

	#region Unity
	private void Awake()
	{
		Reset();
	}
	#endregion

	#region SpawnManager
	public override void Init(int numberOfItems)
	{
		base.Init(numberOfItems);
		// Example: 4 items give π/2 between points, and m_Offset 0.5 starts at π/2, the +X
		// direction; m_Offset counts multiples of π.
		m_AngleDelta = 2 * Mathf.PI / numberOfItems;
		m_CurAngle = Mathf.PI * m_Offset;
	}

	public override Transform GetNextSpawnPoint()
	{
		Vector3 direction = new Vector3(Mathf.Sin(m_CurAngle), 0, Mathf.Cos(m_CurAngle));
		m_CurAngle += m_AngleDelta;
		
		var preferredSpawnPoint = new GameObject();

		Transform spawnPosition = preferredSpawnPoint.transform;

		// Distance from the centre is m_SpawnRadius times m_SpawnPositionRadius, 5 units with the
		// defaults; the rotation looks toward the centre, or away with b_FaceOutwards.
		spawnPosition.position = direction * m_SpawnRadius * m_SpawnPositionRadius + (b_UseSpawnerPosition ? transform.position : Vector3.zero);
		spawnPosition.rotation = Quaternion.LookRotation((-spawnPosition.position + (b_UseSpawnerPosition ? transform.position : Vector3.zero)) * (b_FaceOutwards ? -1 : 1));

        Destroy(preferredSpawnPoint);

        return spawnPosition;
	}

	public override Transform GetNextSpawnPoint(int index)
	{
		if(b_UseSpecificIndexPositions)
		{
			// Index positions start at angle 0, ignoring m_Offset and the running angle.
			float target = m_AngleDelta * index;

			Vector3 direction = new Vector3(Mathf.Sin(target), 0, Mathf.Cos(target));
			
			var preferredSpawnPoint = new GameObject();

			Transform spawnPosition = preferredSpawnPoint.transform;

			spawnPosition.position = direction * m_SpawnRadius * m_SpawnPositionRadius + (b_UseSpawnerPosition ? transform.position : Vector3.zero);
			spawnPosition.rotation = Quaternion.LookRotation((-spawnPosition.position + (b_UseSpawnerPosition ? transform.position : Vector3.zero)) * (b_FaceOutwards ? -1 : 1));

			Destroy(preferredSpawnPoint);

			return spawnPosition;
		}
		else
		{
			return GetNextSpawnPoint();
		}
	}

	public override void Reset()
	{
		// Restarts at angle 0, not at the offset angle used by Init and SetOffset.
		m_CurAngle = 0;
	}
	#endregion

	#region Debugging

	[ContextMenu("CreateDebugGameObjectPositions")]
	void CreateDebugGameObjects()
	{
		var parentGO = new GameObject();
		parentGO.name = "DebugSpawnInCircleObjects: " + gameObject.name;

		// Calls Init, so it replaces this manager's angle step and current angle.
		for (var i = 3; i <= 6; i++)
		{
			Init(i);

			var positionsParent = new GameObject();
			positionsParent.transform.SetParent(parentGO.transform);
			positionsParent.name = "Positions_" + i +"_Players";

			for(var j = 0; j < i; j++)
			{
				var g = new GameObject();
				g.transform.SetParent(positionsParent.transform);
				g.name = j + "Pos_" + i + "Players";

				Transform pos = GetNextSpawnPoint();

				g.transform.position = pos.position;
				g.transform.rotation = pos.rotation;
			}
		}
	}
	#endregion

	#region Public

	/// <summary>
	/// Both restart the sequence at the offset angle; an offset of 1 is a half turn.
	/// </summary>
	public void SetOffset(float newOffset)
	{
		m_Offset = newOffset;
		m_CurAngle = Mathf.PI * m_Offset;
	}

	public void ChangeOffset(float change)
	{
		m_Offset += change;
		m_CurAngle = Mathf.PI * m_Offset;
	}

    #endregion

    #region Gizmos
    private void OnDrawGizmosSelected()
    {
        // Previews 4 points regardless of the count given to Init.
        int numPositionsToShow = 4;

        float angleDelta = 2 * Mathf.PI / numPositionsToShow;
        float curAngle = Mathf.PI * m_Offset;

        Vector3 rootPosition = b_UseSpawnerPosition ? transform.position : Vector3.zero;

        Gizmos.color = Color.white;
        Gizmos.DrawSphere(rootPosition, 0.3f);
        Gizmos.color = Color.green;

        for (int i = 0; i < numPositionsToShow; i++)
        {
            Vector3 direction = new Vector3(Mathf.Sin(curAngle), 0, Mathf.Cos(curAngle));
            Vector3 traverseableFloorPosition = (direction * m_SpawnRadius * m_SpawnPositionRadius + (b_UseSpawnerPosition ? transform.position : Vector3.zero));           


            curAngle += angleDelta;

            Gizmos.DrawSphere(traverseableFloorPosition, 0.6f);
        }
    }
    #endregion
}
