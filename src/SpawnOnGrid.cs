/*
 * Picks a random cell centre on a grid laid over a box centred on the spawner. When the physics
 * option is on, it re-rolls until the shared free-point test passes. The returned transform's
 * GameObject is queued for destruction, so callers must read it in the same frame.
 */
using UnityEngine;

public class SpawnOnGrid : SpawnManager 
{

    [SerializeField]
    private Vector3 m_BoxExtent;

    [SerializeField]
    private Vector3 m_GridSize;

    [SerializeField]
    [Tooltip("If enabled, you can define a custom forward vector for the spawn points. If disabled, the forward vector of the spawn manager will be used.")]
    private bool m_OverrideForward;


    [SerializeField]
    [Tooltip("Only used if Override Forward is enabled. If so, this will be the new forward vector.")]
    private Vector3 m_NewForward;

    public override Transform GetNextSpawnPoint()
    {
        GameObject go = new GameObject();
        Transform t = go.transform;

        int attempts = 100;


        do
        {
            // Integer Random.Range excludes its max, so each axis takes a cell index from 0 to
            // ceil(extent/grid)-1. A zero grid size on an axis makes Range(0,0), pinning that axis
            // to index 0.
            Vector3 pos = new Vector3(m_GridSize.x * Random.Range(0, m_GridSize.x == 0 ? 0 : Mathf.CeilToInt(m_BoxExtent.x / m_GridSize.x)),
                                      m_GridSize.y * Random.Range(0, m_GridSize.y == 0 ? 0 : Mathf.CeilToInt(m_BoxExtent.y / m_GridSize.y)),
                                      m_GridSize.z * Random.Range(0, m_GridSize.z == 0 ? 0 : Mathf.CeilToInt(m_BoxExtent.z / m_GridSize.z)));

            // Shifts from the box corner to the first cell centre; e.g. extent 9 and grid 3 give
            // -4.5 + 1.5 + 0/3/6 = -3, 0 or 3.
            t.position = transform.position - m_BoxExtent * 0.5f + m_GridSize * 0.5f + pos;

            attempts--;
        } while ( m_FindFreeSpawnPointUsingPhysics && (!IsPointFree(t) && attempts > 0));

        Destroy(go);

        return t;
    }

    public override Transform GetNextSpawnPoint(int index){
        return GetNextSpawnPoint();
    }

    public override void Reset(){}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        Gizmos.DrawWireCube(transform.position, m_BoxExtent);
    }

    
    
}
