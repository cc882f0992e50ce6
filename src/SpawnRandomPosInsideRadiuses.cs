/*
 * Spawns on flat rings around the origin or the spawner, like the single-radius spawner, but
 * chooses among several min/max radius bands weighted by band width. Awake builds the weighted
 * list of band indices once from the serialized list. GetNextSpawnPoint samples that list, places
 * a point in the chosen band with an optional height offset, and turns it toward or away from the
 * centre.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpawnRandomPosInsideRadiuses : SpawnManager 
{

    [SerializeField]
    private List<SpawnArea> m_SpawnAreas = new List<SpawnArea>();

    [System.Serializable] 
    public class SpawnArea
    {
        public float MinRadius;
        public float MaxRadius;

        /// <summary>
        /// Band width; the absolute value keeps it non-negative when the radii are entered in
        /// reverse.
        /// </summary>
        public float Size { get { return Mathf.Abs(MaxRadius - MinRadius); } }
    }

    List<int> m_WeightedSpawnAreasIds = new List<int>();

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

    void Awake(){

        if(m_SpawnAreas.Count > 0)
        {
            // Sorts a copy, so the serialized list keeps its order and the stored ids still index
            // into it.
            var spawnList = new List<SpawnArea>(m_SpawnAreas);
            spawnList = spawnList.OrderBy(a => Mathf.Abs(a.Size)).ToList();

            var smallestSpawn = spawnList[0];

            for(int j = 0; j < spawnList.Count; j++)
            {
                // The narrowest band gets 10 entries and the others scale relative to it; e.g.
                // widths 2 and 5 give 10 and 25 entries, so the wider band is chosen 25 times in
                // 35.
                var maxValue = Mathf.RoundToInt((spawnList[j].Size / smallestSpawn.Size) * 10);

                for(int i = 0; i < maxValue; ++i)
                {
                    // IndexOf compares SpawnArea references, since the class does not override
                    // Equals, so each entry maps back to its own slot even when two bands have
                    // equal radii.
                    m_WeightedSpawnAreasIds.Add(m_SpawnAreas.IndexOf(spawnList[j]));
                }
            }
        }
    }

    public override void Reset(){}

    public override void Init(int numberOfItems)
    {
        base.Init(numberOfItems);
    }

    public override Transform GetNextSpawnPoint()
    {
        GameObject go = new GameObject();
        Transform t = go.transform;

        int index = 0;

        if(m_WeightedSpawnAreasIds.Count > 0)
            index = m_WeightedSpawnAreasIds[Random.Range(0,m_WeightedSpawnAreasIds.Count)];

        if (index > m_SpawnAreas.Count)
            index = 0;

        var selectedArea = m_SpawnAreas[index];

        Vector2 circle = Random.insideUnitCircle;
        float offset = b_AddRandomHeightOffset ? offset = Random.Range(m_MinimumOffset,m_MaximumOffset) : 0f;
        Vector3 dir = new Vector3(circle.x,0,circle.y);

        // Uses the same ring formula as the single-radius spawner, with the chosen band's radii.
        t.position = dir.normalized * selectedArea.MinRadius +
                     dir * (selectedArea.MaxRadius - selectedArea.MinRadius) +
                     (b_UseSpawnerPosition ? transform.position : Vector3.zero) + Vector3.up * offset;
        Vector3 rotDir = b_UseSpawnerPosition ? -(t.position - transform.position) : -t.position;
        t.rotation = Quaternion.LookRotation(rotDir * (b_FaceOutwards ? -1f : 1f));

        Destroy(go);

        return t;
    }

    public override Transform GetNextSpawnPoint(int index){
        return GetNextSpawnPoint();
    }

    void OnDrawGizmosSelected()
    {
        
        for(int i = 0; i < m_SpawnAreas.Count; i++)
        {
            // Drawing gizmos also raises an inverted MaxRadius to MinRadius, which edits the
            // serialized data while the object is selected.
            if(m_SpawnAreas[i].MaxRadius < m_SpawnAreas[i].MinRadius)
            {
                m_SpawnAreas[i].MaxRadius = m_SpawnAreas[i].MinRadius;
            }

            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position,m_SpawnAreas[i].MinRadius);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position,m_SpawnAreas[i].MaxRadius);
        }
    }
}
