/*
 * Returns a transform at a uniformly random point inside a box centred on the spawner. When the
 * physics free-point check is enabled, it retries a few times. The result is oriented either like
 * the spawner or along a configured forward.
 */
using UnityEngine;

public class SpawnRandomPosInsideBox : SpawnManager 
{

    [SerializeField]
    private Vector3 m_BoxExtent;

    [Tooltip("If enabled, you can define a custom forward vector for the spawn points. If disabled, the forward vector of the spawn manager will be used.")]
    [SerializeField]
    private bool m_OverrideForward;

    [Tooltip("Only used if Override Forward is enabled. If so, this will be the new forward vector.")]
    [SerializeField]
    private Vector3 m_NewForward;

    public override Transform GetNextSpawnPoint()
    {
        GameObject go = new GameObject();
        Transform t = go.transform;

        Vector3 pos = new Vector3(Random.Range(-m_BoxExtent.x * 0.5f, m_BoxExtent.x * 0.5f),
                                 Random.Range(-m_BoxExtent.y * 0.5f, m_BoxExtent.y * 0.5f),
                                 Random.Range(-m_BoxExtent.z * 0.5f, m_BoxExtent.z * 0.5f));

        t.position = transform.position + pos;

        // The first draw plus at most six redraws are made. The sixth redraw breaks out of the
        // loop before it is tested, so the returned point may be occupied.
        if (m_FindFreeSpawnPointUsingPhysics)
        {
            int attempts = 0;
            while (!IsPointFree(t))
            {
                pos = new Vector3(Random.Range(-m_BoxExtent.x * 0.5f, m_BoxExtent.x * 0.5f),
                                 Random.Range(-m_BoxExtent.y * 0.5f, m_BoxExtent.y * 0.5f),
                                 Random.Range(-m_BoxExtent.z * 0.5f, m_BoxExtent.z * 0.5f));

                t.position = transform.position + pos;

                attempts++;
                if (attempts > 5)
                    break;

            }
        }

        // A zero override vector cannot define a rotation, so it falls back to world forward.
        if (!m_OverrideForward)
            t.forward = transform.forward;
        else
            t.forward = m_NewForward == Vector3.zero ? Vector3.forward : m_NewForward;

        // Destroy is deferred to the end of the frame, so the returned transform can be read only
        // for the rest of the current frame.
        Destroy(go);

        return t;
    }

    public override Transform GetNextSpawnPoint(int index)
    {
        return GetNextSpawnPoint();
    }

    public override void Reset(){ }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        Gizmos.DrawWireCube(transform.position,m_BoxExtent);

    }
}
