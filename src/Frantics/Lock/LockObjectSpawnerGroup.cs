/*
 * Caps the number of active objects across all LockObjectSpawner components found on this object
 * and its children. On enable and again on Start it collects those spawners and registers itself
 * as their owner. Before each spawn, a spawner asks AllowSpawnNewObject, which sums the active
 * counts of all of them.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Lock
{
    /// <summary>
    /// This class is only necessary to make sure that the don't spawn too many items at the same time.
    /// </summary>
    public class LockObjectSpawnerGroup : BaseGameObject, ILockSceneContextInjector
    {
        /// <summary>
        /// Refreshed on every enable, so spawners added later are picked up the next time the group
        /// is enabled. GetComponentsInChildren without arguments skips inactive children.
        /// </summary>
        private LockObjectSpawner[] m_ObjectSpawners;
        [SerializeField] private int m_MaxActiveObjectsInGroup = 10;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void Start()
        {
            base.Start();
            m_ObjectSpawners = cachedGameObject.GetComponentsInChildren<LockObjectSpawner>();

            for(int i = 0; i < m_ObjectSpawners.Length; i++)
            {
                m_ObjectSpawners[i].SetGroupOwner(this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_ObjectSpawners = cachedGameObject.GetComponentsInChildren<LockObjectSpawner>();

            for (int i = 0; i < m_ObjectSpawners.Length; i++)
            {
                m_ObjectSpawners[i].SetGroupOwner(this);
            }
        }

        public int GetTotalActiveObjectsInGroup()
        {
            int total = 0;
            for(int i = 0; i < m_ObjectSpawners.Length; i++)
            {
                // Null entries are spawners destroyed since the array was collected.
                if(m_ObjectSpawners[i] != null)
                {
                    total += m_ObjectSpawners[i].GetActiveObjectsCount();
                }
            }
            return total;
        }

        public bool AllowSpawnNewObject()
        {
            // A strict comparison: with the default of 10, a spawn is allowed at 9 active and
            // refused at 10. Since each spawn adds one object, the group total does not pass the
            // cap.
            return GetTotalActiveObjectsInGroup() < m_MaxActiveObjectsInGroup;
        }
    }
}
