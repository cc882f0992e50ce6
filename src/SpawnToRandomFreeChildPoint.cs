/*
 * Uses this object's active descendant transforms as spawn points and hands them out in random
 * order without repeats; once all are used, the list refills. When
 * m_FindFreeSpawnPointUsingPhysics is set, it steps forward through the points from the chosen
 * one. It returns the first point IsPointFree accepts, or the chosen point if none qualifies. The
 * points are gathered once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnToRandomFreeChildPoint : SpawnManager
{
    List<Transform> m_SpawnPoints = new List<Transform>();
    List<int> m_FreeSpawnPointIds = new List<int>();

    void Awake()
    {
        // This returns this transform and all active descendants at any depth, so this transform
        // is filtered out below.
        Transform[] allTransforms = GetComponentsInChildren<Transform>(includeInactive: false);
        for (int i = 0; i < allTransforms.Length; i++)
        {
            if (allTransforms[i] != this.transform)
            {
                m_SpawnPoints.Add(allTransforms[i]);
            }
        }

        Reset();
    }

    public override void Reset()
    {
        // Every index is marked free again; Awake calls this so the first draw has a full list.
        m_FreeSpawnPointIds = new List<int>();
        for (int i = 0; i < m_SpawnPoints.Count; i++)
        {
            m_FreeSpawnPointIds.Add(i);
        }
    }

    public override Transform GetNextSpawnPoint()
    {
        if (m_FreeSpawnPointIds.Count == 0)
        {
            Reset();
        }

        // Example: free list [0, 2, 5]. Random.Range over ints 0 to 2 picks 1, so spawn point 2 is
        // used and the list becomes [0, 5].
        int nextIdx = Random.Range(0, m_FreeSpawnPointIds.Count);
        int spawnIdx = m_FreeSpawnPointIds[nextIdx];
        m_FreeSpawnPointIds.RemoveAt(nextIdx);

        return GetFreeSpawnPoint(spawnIdx);
    }

    /// <summary>
    /// Out-of-range indexes fall back to point 0. This version does not take points off the free
    /// list.
    /// </summary>
    public override Transform GetNextSpawnPoint(int index)
    {
        if (index < 0 || index >= m_SpawnPoints.Count)
        {
            index = 0;
        }

        return GetFreeSpawnPoint(index);
    }

    Transform GetFreeSpawnPoint(int startIndex)
    {
        int currentIndex = startIndex;
        Transform _spawnPoint = null;

        // only check for free ones if required
        if (m_FindFreeSpawnPointUsingPhysics == true)
        {
			do {
				_spawnPoint = m_SpawnPoints[currentIndex];

                if (IsPointFree(_spawnPoint) == true)
                {
					return _spawnPoint;
				}
                else
                {
					// The search wraps around. Example with 4 points starting at 2: it checks 2,
					// 3, 0, 1, then stops.
					currentIndex = (currentIndex + 1) % m_SpawnPoints.Count;
				}
			} while (currentIndex != startIndex);
		}

		return m_SpawnPoints[startIndex]; // if we can't find a free one return the one we started with
    }

    /// <summary>
    /// Editor-only drawing: a half-transparent green sphere at each active descendant, re-gathered
    /// on every draw so it matches the current hierarchy.
    /// </summary>
    private void OnDrawGizmos()
    {
        var transforms = GetComponentsInChildren<Transform>(includeInactive: false);
        foreach (var transf in transforms)
        {
            if (transf == this.transform)
            {
                continue;
            }
            Color gizmoColor = Color.green;
            gizmoColor.a = 0.5f;
            Gizmos.color = gizmoColor;
            Gizmos.DrawSphere(transf.position, 0.6f);
        }
    }
}
