/*
 * Spawns batches of ball prefabs on a timer once activated, optionally firing smoke at the spawn
 * spots shortly before each batch. PrepareNextSpawn picks the points for the next batch one
 * interval ahead, so SpawnParticles and SpawnBalls use the same positions, and each batch then
 * picks the following set. With a SpawnInLine manager a random subset of its points is used;
 * otherwise the single point is this object's own transform.
 */
using System.Collections.Generic;
using System.Linq;
using LansaRex;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyBallSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_BallPrefab;
        [SerializeField]
        private Transform m_SpawnParent;
        [SerializeField]
        private float m_StartDelayDuration;
        [SerializeField]
        private float m_IntervalDuration = 5.0f;
        [SerializeField]
        private AudioList.Sounds m_SoundId;

        [Header("Particles")]
        [SerializeField]
        private bool m_SpawnParticles;
        [SerializeField]
        private ParticleSystem m_SmokeParticlesPrefab;
        [SerializeField] 
        private float m_ParticlePreFireTime = 0.8f;

        [Header("Multiple spawns")]
        [SerializeField]
        private SpawnInLine m_SpawnManager;
        [SerializeField]
        private int m_SpawnPositions = 6;
        [SerializeField]
        private int m_MinSpawns = 1;
        [SerializeField]
        private int m_MaxSpawns = 4;

        private bool m_IsActivated;
        private float m_NextSpawnTime;
        private List<TransformValues> m_NextPoints = new List<TransformValues>();
        private bool m_FiredParticles;

        private void Awake()
        {
            // Only needed when a spawn manager is assigned, because without one the spawner's own
            // transform is the single point.
            if (m_SpawnManager)
            {
                m_SpawnManager.Init(m_SpawnPositions);
            }
        }

        void Update()
        {
            // Deactivation only stops the timer here; the prepared points are kept until the next
            // Activate(true) replaces them.
            if (!m_IsActivated)
            {
                return;
            }

            if (m_SpawnParticles)
            {
                SpawnParticles();
            }

            if (Time.time > m_NextSpawnTime)
            {
                SpawnBalls();
            }
        }

        public void Activate(bool activated)
        {
            m_IsActivated = activated;
            if (activated)
            {
                // The first batch waits the start delay, and later batches use m_IntervalDuration.
                m_NextSpawnTime = Time.time + m_StartDelayDuration;
                PrepareNextSpawn();
            }
        }

        private void PrepareNextSpawn()
        {
            m_FiredParticles = false;
            m_NextPoints.Clear();
            if (m_SpawnManager != null)
            {
                // Integer Random.Range excludes the maximum, so the defaults of 1 and 4 give 1, 2
                // or 3 balls.
                var spawnsCount = Random.Range(m_MinSpawns, m_MaxSpawns);
                var spawnPoints =  m_SpawnManager.GetAllSpawnPoints();
                // Sorting by a random key and taking the first spawnsCount picks distinct points;
                // if fewer points exist than requested, all of them are used.
                spawnPoints = spawnPoints.OrderBy(x => Random.Range(0, int.MaxValue)).Take(spawnsCount).ToList();
                for (var i = 0; i < spawnPoints.Count; i++)
                {
                    m_NextPoints.Add(spawnPoints[i].WorldTransformValues());
                }
            }
            else
            {
                m_NextPoints.Add(transform.WorldTransformValues());
            }
        }

        private void SpawnBalls()
        {
            D.GameLog("Spawning balls - positions: " + m_NextPoints.Count);
            // The next time counts from now, not from the previous due time, so a late frame
            // delays later batches instead of causing a catch-up burst. Example: interval 5 and a
            // batch at 12.03 give a next batch at 17.03.
            m_NextSpawnTime = Time.time + m_IntervalDuration;
            for (var i = 0; i < m_NextPoints.Count; i++)
            {
                var ball = Instantiate(m_BallPrefab, m_SpawnParent);
                ball.transform.position = m_NextPoints[i].Position;
            }
            if (m_SoundId != AudioList.Sounds.NONE)
                AudioHelper.PlayAudio(m_SoundId);

            PrepareNextSpawn();
        }

        private void SpawnParticles()
        {
            if (m_FiredParticles)
                return;

            // Example: a next spawn at 10.0 with a pre-fire of 0.8 fires smoke on the first update
            // after 9.2. m_FiredParticles keeps this to once per batch, and PrepareNextSpawn
            // clears it.
            if (Time.time + m_ParticlePreFireTime > m_NextSpawnTime)
            {
                for (int i = 0; i < m_NextPoints.Count; i++)
                {
                    var smoke = Instantiate(m_SmokeParticlesPrefab, m_NextPoints[i].Position, m_NextPoints[i].Rotation);
                    Destroy(smoke.gameObject, smoke.GetStartLifetime());
                }
                m_FiredParticles = true;
            }
        }
    }
}
