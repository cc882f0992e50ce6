/*
 * Spawns at random points inside a set of box transforms, choosing a box with probability roughly
 * proportional to its volume. Awake builds a weighted list of box indices once. GetNextSpawnPoint
 * samples that list and maps a unit-cube point through the chosen box's transform. Box scales are
 * read only in Awake, so later rescaling leaves the weights unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpawnRandomPosInsideBoxes : SpawnManager {

    [SerializeField]
    private Transform[] m_Boxes = new Transform[0];

    [Tooltip("If enabled, you can define a custom forward vector for the spawn points. If disabled, the forward vector of the spawn manager will be used.")]
    [SerializeField]
    private bool m_OverrideForward;

    [SerializeField]
    [Tooltip("Only used if Override Forward is enabled. If so, this will be the new forward vector.")]
    private Vector3 m_NewForward;

    /// <summary>
    /// Pairs a box's slot in m_Boxes with its volume, so the slot survives sorting.
    /// </summary>
    private struct BoxInfo
    {
        public int BoxId;
        public float Size;
    }

    /// <summary>
    /// Each box index appears once per weight unit, so a uniform pick from this list gives the
    /// volume weighting.
    /// </summary>
    List<int> m_WeightedBoxIds = new List<int>();

    void Awake()
    {
        List<BoxInfo> boxInfos = new List<BoxInfo>();

        for(int i = 0; i < m_Boxes.Length; ++i)
        {
            if(m_Boxes[i] != null)
            {
                BoxInfo info;
                info.BoxId = i;
                // Volume comes from world-space scale, because each box is treated as a unit cube
                // scaled by its transform.
                info.Size = m_Boxes[i].lossyScale.x * m_Boxes[i].lossyScale.y * m_Boxes[i].lossyScale.z;

                boxInfos.Add(info);
            }
        }

        boxInfos = boxInfos.OrderBy(b => b.Size).ToList();

        var smallestBox = boxInfos[0];

        for(int j = 0; j < boxInfos.Count; j++)
        {
            // The smallest box, first after the ascending sort, gets 10 entries and the others
            // scale relative to it; e.g. volumes 1 and 2.5 give 10 and 25 entries, so the larger
            // box is picked 25 times in 35.
            var maxValue = Mathf.RoundToInt((boxInfos[j].Size / smallestBox.Size) * 10);

            for(int i = 0; i < maxValue; ++i)
            {
                m_WeightedBoxIds.Add(boxInfos[j].BoxId);
            }
        }

    }

    public override Transform GetNextSpawnPoint()
    {
        GameObject go = new GameObject();
        Transform t = go.transform;

        int index = 0;

        if(m_WeightedBoxIds.Count > 0)
            index = m_WeightedBoxIds[Random.Range(0, m_WeightedBoxIds.Count)];

        if (index > m_Boxes.Length)
            index = 0;

        Transform spawnBox = m_Boxes[index];

        Vector3 newPos = new Vector3(Random.Range(-1.0f,1.0f),
                                 Random.Range(-1.0f,1.0f),
                                 Random.Range(-1.0f,1.0f));

        // Components in [-0.5,0.5] span the unit cube, and TransformPoint applies the box's
        // position, rotation and scale to place the point inside that box.
        newPos = spawnBox.TransformPoint(newPos * 0.5f);

        t.position = newPos;

        if (!m_OverrideForward)
            t.forward = transform.forward;
        else
            t.forward = m_NewForward == Vector3.zero ? Vector3.forward : m_NewForward;

        Destroy(go);

        return t;
    }

    public override Transform GetNextSpawnPoint(int index)
    {
        return GetNextSpawnPoint();
    }

    public override void Reset() { }

    [ContextMenu("Add Children As Boxes")]
    public void AddChildrenAsBoxes()
    {
        m_Boxes = new Transform[transform.childCount];
        for(int i = 0; i < m_Boxes.Length; i++)
        {
            m_Boxes[i] = transform.GetChild(i);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green; 

        for (int i = 0; i < m_Boxes.Length; ++i)
        {
            if(m_Boxes[i] != null)
            {
                // Scale is left out of the matrix and passed as the cube size instead, so each box
                // is drawn rotated at its own position.
                Matrix4x4 rotationMatrix = Matrix4x4.TRS(m_Boxes[i].position, m_Boxes[i].rotation, Vector3.one);
                Gizmos.matrix = rotationMatrix;
                Gizmos.DrawWireCube(Vector3.zero, m_Boxes[i].localScale);
            }
        }
    }
}
