/*
 * Hands out fixed spawn points per team. Index 1 selects team B, index 2 selects team C, and any
 * other index selects team A; each team advances its own counter through its own array. The
 * parameterless overload is not supported, and Reset rewinds all three counters.
 */
using System;
using UnityEngine;

public class SpawnTeams : SpawnManager {
    
    [SerializeField]
    private Transform[] m_TeamA;
    int m_indexA = 0;

    [SerializeField]
    private Transform[] m_TeamB;
    int m_indexB = 0;

    [SerializeField]
    private Transform[] m_TeamC;
    int m_indexC = 0;

    void Awake ()
    {
	}
    
	public override Transform GetNextSpawnPoint ()
    {
        throw new NotSupportedException();
	}

    public override Transform GetNextSpawnPoint(int index){
        switch(index){
                default:
                    // Each call consumes the next point, so after a team's array length is used
                    // up, Reset is needed before that team is asked again.
                    m_indexA++;
                    return m_TeamA[m_indexA-1];

                case 0:
                    m_indexA++;
                    return m_TeamA[m_indexA-1];
                case 1:
                    m_indexB++;
                    return m_TeamB[m_indexB-1];
                case 2:
                    m_indexC++;
                    return m_TeamC[m_indexC-1];
        }
    }

    public override void Reset (){
        m_indexA = 0;
        m_indexB = 0;
        m_indexC = 0;
    }
}
