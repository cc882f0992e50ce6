/*
 * Keeps a free or occupied flag for each child spawn point and returns the first free one,
 * searching either from the start or from a random starting slot. Callers mark points occupied by
 * position and radius with OccupeSpawnPoint, and release them by index with FreeSpawnPoint. Reset
 * marks every point free again, and the lookup throws once no free point remains.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using LansaRex;

public class SpawnToChildPointWithOccupiedPositions : SpawnManager
{
    [SerializeField]
    private bool m_RandomChoice = false;

    private List<Transform> m_SpawnPoints;
    private List<bool> m_IsSpawnPointFree;

    void Awake()
    {
        m_SpawnPoints = transform.GetChildren(true);

        // One flag per spawn point, all starting free, kept in the same order as m_SpawnPoints.
        m_IsSpawnPointFree = new List<bool>(m_SpawnPoints.Select(_ =>  true ));

        Reset();
    }

    public void FreeSpawnPoint(int index)
    {
        m_IsSpawnPointFree[index] = true;
    }

    public void OccupeSpawnPoint(Vector3 position, float radius, bool ignoreHeight = false)
    {
        for(int i = 0; i < m_SpawnPoints.Count; i++)
        {
            Vector3 posX = position;
            if(ignoreHeight){
                posX.y = m_SpawnPoints[i].position.y;
            }

            // Every point closer than radius is marked occupied. With ignoreHeight the distance is
            // measured in that point's own horizontal plane.
            if(Vector3.Distance(m_SpawnPoints[i].position,posX) < radius )
            {
                m_IsSpawnPointFree[i] = false;
            }
        }
    }

    public int GetNextSpawnPointIndex(bool setOccupied = true)
    {
        // A random start searches forward from there; if nothing past it is free, a second pass
        // searches from 0.
        int index = m_RandomChoice ? UnityEngine.Random.Range(0,m_IsSpawnPointFree.Count) : 0;
        index = GetNextSpawnPointIndex(index, setOccupied);
        if(index == -1)
            index = GetNextSpawnPointIndex(0,setOccupied);

        if(index == -1)
            throw new Exception("No free spawning point left!");

        return index;
    }

    private int GetNextSpawnPointIndex(int index, bool setOccupied = true)
    {
        for(int i = index; i < m_IsSpawnPointFree.Count; i++)
        {
            if(m_IsSpawnPointFree[i])
            {
                // In random mode a returned point is never flagged here, so repeated calls can
                // return the same point unless OccupeSpawnPoint marks it.
                if(setOccupied && !m_RandomChoice)
                    m_IsSpawnPointFree[i] = false;

                return i;
            }
        }

        return -1;
    }

    public override Transform GetNextSpawnPoint()
    {
        return m_SpawnPoints[GetNextSpawnPointIndex(setOccupied : true)];
    }

    public override Transform GetNextSpawnPoint(int index)
    {
        return GetNextSpawnPoint();
    }

    public Transform GetNextSpawnPoint(out int index)
    {
        index = GetNextSpawnPointIndex(setOccupied : true);
        return m_SpawnPoints[index];
    }

    public override void Reset()
    {
        if(m_SpawnPoints != null)
            m_IsSpawnPointFree = new List<bool>(m_SpawnPoints.Select(_ => true));
    }
}
