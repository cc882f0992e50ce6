/*
 * Hands out the active descendant transforms as spawn points in round-robin order, optionally
 * skipping any that the shared physics test reports as occupied. Points are collected in Awake and
 * collected again whenever the list is empty at lookup time. The sequential overload advances a
 * stored index after each call; the indexed overload searches from the given index without moving
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// To handle spawn points using collider and LayerMask
/// </summary>
public class SpawnToFreeChildPoint : SpawnManager
{


    private int m_index = 0;
    private List<Transform> m_SpawnPoints = new List<Transform>();

    public int SpawnPointCount { get { return m_SpawnPoints.Count; }}

    void Awake()
    {
        ReloadSpawnPoints();

        Reset();
    }

    private void ReloadSpawnPoints()
    {
        m_SpawnPoints = new List<Transform>();
        // Passing false skips inactive objects. The result includes the spawner itself and nested
        // descendants, so the spawner is filtered out below.
        Transform[] children = transform.GetComponentsInChildren<Transform>(false);

        for (int i = 0; i < children.Length; i++ )
        {
            if (children[i] != transform)
            {
                m_SpawnPoints.Add(children[i]);
            }
        }
    }

    // Find the next free spawn point starting from 'startIndex (inclusive)'
    Transform FindFreeSpawnPoint(int startIndex, out int index)
    {
        if(m_SpawnPoints.Count == 0)
        {
            ReloadSpawnPoints();
            if (m_SpawnPoints.Count == 0)
            {
                D.CoreError("No spawn point available!", null);
                index = -1;
                return null;
            }
        }

        // An out-of-range start index falls back to the first point.
        if (startIndex < 0 || startIndex >= m_SpawnPoints.Count)
            startIndex = 0;

        Transform point = m_SpawnPoints[startIndex];
        index = startIndex;
        if (m_FindFreeSpawnPointUsingPhysics)
        {
            
            // Walks at most once around the list, wrapping past the end. If no point is free, it
            // logs a warning and still returns the last point checked.
            do
            {
                point = m_SpawnPoints[index];
                if (IsPointFree(point))
                    return point;

                index = (index + 1) % m_SpawnPoints.Count;
            } while (index != startIndex);

            D.CoreWarning("No free spawn point!", null);
        }

        return point;
    }

    public override Transform GetNextSpawnPoint()
    {
        Transform t = FindFreeSpawnPoint(m_index, out m_index);
        // Moves one past the point just returned; e.g. with 3 points, a return at index 2 sets
        // m_index to 0.
        if (m_SpawnPoints.Count > 0)
            m_index = (m_index + 1) % m_SpawnPoints.Count;
        else
            m_index = 0;

        return t;
    }

    public override Transform GetNextSpawnPoint(int index){
        return FindFreeSpawnPoint(index, out index);
    }

    public List<Transform> GetAllSpawnPoints(){
        // Returns a new list, so callers that change it do not alter the spawner's points.
        return m_SpawnPoints.ToList();
    }

    public override void Reset(){
        m_index = 0;
    }

    private void OnDrawGizmos()
    {
        Transform[] children = transform.GetComponentsInChildren<Transform>(false);

        foreach(Transform child in children)
        {
            if (child == transform) continue;

            Color c = Color.green;
            c.a = 0.5f;
            Gizmos.color = c;
            Gizmos.DrawSphere(child.position, 0.6f);
        }
    }

}
