using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Common
{
    /// <summary>
    /// Spawns a given amount of objects from a preloaded list of prefabs, positioned within a sphere, and gives them each a random torque and an explosion force.
    /// </summary>
    public class ExplosionObjectSpawner : BaseGameObject
    {
        [SerializeField] private List<Rigidbody> m_ObjectPrefabs = new List<Rigidbody>();

        [SerializeField] private int m_NumObjectsToSpawn = 5;

        [SerializeField] private float m_ObjectSpawnRadius = 1;

        [SerializeField] private float m_ExplosionStrength = 5;

        [SerializeField] private float m_RandomTorqueStrength = 3;

        [SerializeField] private float m_UpwardsModifier = 0;

        /// <summary>
        /// If this is checked, as soon as the game object activates, this component will call Play().
        /// Uncheck it to use this component with UnityEvent's.
        /// </summary>
        [SerializeField] private bool b_PlayOnEnable = false;

        [SerializeField] private ForceMode m_ForceMode = ForceMode.VelocityChange;

        private List<Rigidbody> m_SpawnedObjects = new List<Rigidbody>();

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (b_PlayOnEnable)
            {
                Play();
            }
        }

        private void SpawnRandomObject()
        {
            // Random.Range with an int upper bound excludes it, so every prefab can be picked. An
            // empty list throws.
            Rigidbody newObj = Instantiate(m_ObjectPrefabs[Random.Range(0, m_ObjectPrefabs.Count)]);
            Vector3 randomPos = Random.onUnitSphere;
            // Keeps the spawn points on the upper hemisphere only.
            randomPos.y = Mathf.Abs(randomPos.y);
            newObj.transform.position = transform.position + m_ObjectSpawnRadius * randomPos;

            newObj.transform.rotation = Random.rotation;
            // VelocityChange applies the torque regardless of mass.
            newObj.AddTorque(Random.onUnitSphere * m_RandomTorqueStrength, ForceMode.VelocityChange);
            m_SpawnedObjects.Add(newObj);
        }

        private void AddExplosionForceToAllSpawnedObjects()
        {
            foreach (Rigidbody spawnedObject in m_SpawnedObjects)
            {
                // The radius is twice the spawn radius, so every spawned object is inside the
                // blast.
                spawnedObject.AddExplosionForce(m_ExplosionStrength, transform.position, m_ObjectSpawnRadius*2, m_UpwardsModifier, m_ForceMode);
            }
        }

        /// <summary>
        /// Spawn the given amount of objects picked from a given list of loaded prefabs.
        /// Position them inside a given sphere radius, and apply a random torque + an explosion force to each of them.
        /// </summary>
        [ContextMenu("Play")]
        public void Play()
        {
            // Only the current burst receives force, and objects from earlier bursts are not
            // destroyed.
            m_SpawnedObjects.Clear();
            for (int i = 0; i < m_NumObjectsToSpawn; i++)
            {
                SpawnRandomObject();
            }

            AddExplosionForceToAllSpawnedObjects();
        }
    }
}
