/*
 * Base for all spawners. Subclasses return spawn transforms either in sequence or by index, Reset
 * restarts their internal state, and Init records how many items will be spawned. IsPointFree is
 * the shared physics test that subclasses call when the free-point option is enabled; it uses the
 * layer mask and the optional sphere radius set here.
 */
using UnityEngine;

public abstract class SpawnManager : MonoBehaviour
{
    protected int m_NumberOfItems;

    [SerializeField]
    [Tooltip("Find spawn point which does not collide with an object type defined by FreeSpawnPointLayerMask")]
    protected bool m_FindFreeSpawnPointUsingPhysics = false;

    [SerializeField]
    [Tooltip("LayerMask for collision detection, if FindFreeSpawnPointUsingPhysics is checked")]
    protected LayerMask m_FreeSpawnPointLayerMask;

    [Tooltip("If checking with just a ray cast isn't enough, you can try a sphere cast")]
    [SerializeField]
    protected bool m_UseSphereCast;

    [SerializeField]
    [Tooltip("Radius of the sphere cast to use when finding free points. Only used if 'Use Sphere Cast' is enabled")]
    protected float m_SphereCastRadius;

    public virtual void Init(int numberOfItems)
    {
        m_NumberOfItems = numberOfItems;
    }

    public abstract Transform GetNextSpawnPoint();

    public abstract Transform GetNextSpawnPoint(int index);

    public abstract void Reset();

    protected virtual bool IsPointFree(Transform point)
    {
        // The cast goes straight down from 2 units above the point for 100 units, so anything on
        // the mask between y+2 and y-98 marks the point occupied. The sphere variant also catches
        // hits within m_SphereCastRadius of that line.
        Ray ray = new Ray(point.position + Vector3.up * 2, Vector3.down);
        RaycastHit hit;

        bool free = true;

        if (!m_UseSphereCast)
            free = !Physics.Raycast(ray, out hit, 100, (int) m_FreeSpawnPointLayerMask);
        else
            free = !Physics.SphereCast(ray, m_SphereCastRadius, out hit, 100, (int) m_FreeSpawnPointLayerMask);

        Debug.DrawLine(point.position + Vector3.up * 2, point.position + Vector3.down, free ? Color.green : Color.red, 5, false);
        
        return free;
    }
}
