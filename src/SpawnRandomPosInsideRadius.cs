/*
 * Spawns on a flat ring around the world origin or the spawner, between a minimum and a maximum
 * radius, with an optional random height and facing toward or away from the centre. SetRadius
 * changes the outer radius at run time, and Reset restores the value captured in Awake. A
 * context-menu helper lays out marker objects for 3 to 6 players to preview the placements.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpawnRandomPosInsideRadius : SpawnManager
{
    [SerializeField]
    private float m_SpawnRadius = 10;

    [SerializeField]
    private float m_MinSpawnRadius;

    private float m_InitialSpawnRadius = 0;

    [SerializeField]
    private bool b_FaceOutwards = false;
    [SerializeField]
    private bool b_UseSpawnerPosition = false;
    [SerializeField]
    private bool b_AddRandomHeightOffset = false;
    [SerializeField]
    private float m_MinimumOffset = 0f;
    [SerializeField]
    private float m_MaximumOffset = 0f;

    void Awake() {
        // Captures the serialized radius before any SetRadius call, so Reset has a value to
        // restore.
        m_InitialSpawnRadius = m_SpawnRadius;
        Reset();
    }

    public override void Init(int numberOfItems)
    {
        base.Init(numberOfItems);
    }

    public override Transform GetNextSpawnPoint()
    {
        GameObject go = new GameObject();
        Transform t = go.transform;

        Vector2 circle = Random.insideUnitCircle;
        float offset = b_AddRandomHeightOffset ? offset = Random.Range(m_MinimumOffset,m_MaximumOffset) : 0f;

        Vector3 dir = new Vector3(circle.x,0,circle.y);
        // The unit direction carries the point out to the minimum radius, and the raw circle
        // sample adds part of the remaining band; e.g. sample (0.6,0), min 2 and max 10 give 2 +
        // 0.6*8 = 6.8 on x.
        t.position = dir.normalized * m_MinSpawnRadius +
                     dir * (m_SpawnRadius - m_MinSpawnRadius)+
                     (b_UseSpawnerPosition ? transform.position : Vector3.zero) + Vector3.up * offset;
        // Points from the spawn back toward the centre, so each spawn faces inward by default;
        // b_FaceOutwards flips the vector.
        Vector3 rotDir = b_UseSpawnerPosition ? -(t.position - transform.position) : -t.position;
        t.rotation = Quaternion.LookRotation(rotDir * (b_FaceOutwards ? -1f : 1f));

        Destroy(go);

        return t;
    }

    public override Transform GetNextSpawnPoint(int index)
    {
        return GetNextSpawnPoint();
    }

    public override void Reset()
    {
        m_SpawnRadius = m_InitialSpawnRadius;
    }

    public void SetRadius(float newRadius)
    {
        m_SpawnRadius = newRadius;
    }

    [ContextMenu("CreateDebugGameObjectPositions")]
    private void CreateDebugGameObjects()
    {
        GameObject rootGo = new GameObject();
        rootGo.name = "DebugSpawnInCircleObjects: " + gameObject.name;

        // Each pass calls Init with the player count, then creates that many markers copied from
        // GetNextSpawnPoint under a child named for the count.
        for(int i = 3; i <= 6; i++)
        {
            Init(i);

            GameObject childGo = new GameObject();
            childGo.transform.SetParent(rootGo.transform);
            childGo.name = "Positions_" + i + "_Players";
            for(int j = 0; j < i; j++)
            {
                GameObject posGo = new GameObject();
                posGo.transform.SetParent(childGo.transform);
                posGo.name = j + "Pos_" + i + "Players";
                Transform t = GetNextSpawnPoint();
                posGo.transform.position = t.position;
                posGo.transform.rotation = t.rotation;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position,m_MinSpawnRadius);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position,m_SpawnRadius);

    }
}
