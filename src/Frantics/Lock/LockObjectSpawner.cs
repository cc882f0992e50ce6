/*
 * Spawns random prefabs at its own position on a random timer and keeps three limits: spawns per
 * round, objects active at once, and an optional shared cap from a LockObjectSpawnerGroup owner.
 * Update counts the timer down. When it passes zero, Update rolls a new delay and calls Spawn,
 * which checks the group, active and per-round limits in that order before instantiating. A round
 * reset destroys everything spawned, clears the list so the per-round count restarts, rolls a new
 * delay and can spawn at once.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Lock
{
    public class LockObjectSpawner : BaseGameObject, ILockSceneContextInjector
    {
        [SerializeField] bool m_SpawnInstantly;
        /// <summary>
        /// Each delay is picked uniformly between minimum and maximum; with the defaults, every 10
        /// to 20 seconds.
        /// </summary>
        [SerializeField] float m_MinimumTimeBeforeSpawn = 10.0f;
        [SerializeField] float m_MaximumTimeBeforeSpawn = 20.0f;
        [Tooltip("How many objects to spawn in a round. Negative values means unlimited.")]
        [SerializeField] int m_MaximumObjectsToSpawn = -1;
        [Tooltip("How many active objects are allowed at once. Negative values means unlimited.")]
        [SerializeField] int m_MaximumActiveObjects = -1;
        /// <summary>
        /// Entries may be null. A roll that lands on one spawns nothing but still uses up that
        /// interval.
        /// </summary>
        [SerializeField] GameObject[] m_PossibleSpawnables;

        /// <summary>
        /// Holds every object spawned this round, including ones since destroyed, which compare
        /// equal to null. Count is the per-round total; GetActiveObjectsCount filters the list.
        /// </summary>
        private List<GameObject> m_SpawnedObjects = new List<GameObject>();
        private float m_TimeToNextSpawn;
        private LockObjectSpawnerGroup m_GroupOwner;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<Lock_RoundReset>(OnRoundReset);

            m_TimeToNextSpawn = Random.Range(m_MinimumTimeBeforeSpawn, m_MaximumTimeBeforeSpawn);

            // An instant spawn happens in addition to the timer, which is already set above.
            if(m_SpawnInstantly)
            {
                Spawn();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Lock_RoundReset>(OnRoundReset);
        }

        private void Update()
        {
            m_TimeToNextSpawn -= Time.deltaTime;

            if(m_TimeToNextSpawn < 0.0f)
            {
                // The delay is rerolled before Spawn, so a spawn blocked by a limit waits a whole
                // new interval rather than retrying on the next frame.
                m_TimeToNextSpawn = Random.Range(m_MinimumTimeBeforeSpawn, m_MaximumTimeBeforeSpawn);
                Spawn();
            }
        }

        private void Spawn()
        {
            if(AllowSpawnInGroup())
            {
                // A negative limit turns the check off. With a limit of 3 and 3 active objects,
                // nothing is spawned.
                if(GetActiveObjectsCount() < m_MaximumActiveObjects || m_MaximumActiveObjects < 0)
                {
                    // Destroyed objects still count here. With a limit of 5, only 5 objects appear
                    // per round even if all were picked up.
                    if(m_SpawnedObjects.Count < m_MaximumObjectsToSpawn || m_MaximumObjectsToSpawn < 0)
                    {
                        // Integer Random.Range excludes the upper bound, so with a non-empty array
                        // the roll is a valid index.
                        int roll = Random.Range(0, m_PossibleSpawnables.Length);
                        if(m_PossibleSpawnables[roll] != null)
                        {
                            // Parented to the spawner's parent, so spawned objects are siblings of
                            // the spawner rather than its children.
                            GameObject newObject = Instantiate(m_PossibleSpawnables[roll], cachedTransform.position, Quaternion.identity, cachedTransform.parent);
                            m_SpawnedObjects.Add(newObject);
                        }
                    }
                }
            }
        }

        private void OnRoundReset(Lock_RoundReset e)
        {
            for(int i = 0; i < m_SpawnedObjects.Count; i++)
            {
                // Skips objects already destroyed, such as picked-up powerups.
                if(m_SpawnedObjects[i] != null)
                {
                    Destroy(m_SpawnedObjects[i]);
                }
            }
            m_SpawnedObjects.Clear();

            m_TimeToNextSpawn = Random.Range(m_MinimumTimeBeforeSpawn, m_MaximumTimeBeforeSpawn);
            if(m_SpawnInstantly)
            {
                Spawn();
            }
        }

        /// <summary>
        /// Without a group owner, only this spawner's own limits apply.
        /// </summary>
        private bool AllowSpawnInGroup()
        {
            if(m_GroupOwner == null)
            {
                return true;
            }
            return m_GroupOwner.AllowSpawnNewObject();
        }

        /// <summary>
        /// Called by LockObjectSpawnerGroup from its Start and OnEnable.
        /// </summary>
        public void SetGroupOwner(LockObjectSpawnerGroup owner)
        {
            m_GroupOwner = owner;
        }

        public int GetActiveObjectsCount()
        {
            int total = 0;
            for(int i = 0; i < m_SpawnedObjects.Count; i++)
            {
                if(m_SpawnedObjects[i] == null)
                {
                    continue;
                }

                // A deactivated object is not counted as active, though it still counts toward the
                // per-round total.
                if(m_SpawnedObjects[i].activeSelf)
                {
                    total++;
                }
            }
            return total;
        }

        private void OnDrawGizmos()
        {
            // The marker is drawn at ground height y = 0, under the spawner's x and z.
            Gizmos.DrawWireCube(new Vector3(transform.position.x, 0.0f, transform.position.z), new Vector3(1.0f, 1.0f, 1.0f));
        }
    }
}
