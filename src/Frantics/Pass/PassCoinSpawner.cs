/*
 * Spawns coin prefabs on a repeating timer whose interval comes from PassRules, at a point that
 * follows the bomb holder's x position at a fixed height. Each Update moves the spawner first.
 * Only while spawning is enabled does it then count the timer down and spawn a coin when the timer
 * reaches zero. StartSpawning zeroes the timer, so the first coin appears on the next frame.
 * StopSpawning resets the timer to the full interval and can optionally destroy every coin spawned
 * so far.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Pass
{
    public class PassCoinSpawner : MonoBehaviour, IPassSceneContextInjector
    {
        [SerializeField] private GameObject m_coinPrefab;

        private bool m_CanSpawn;
        private float m_RespawnTime;
        private float m_Timer;
        private List<GameObject> m_SpawnedCoins = new List<GameObject>();
        /// <summary>
        /// Only x is ever written, so coins always appear at y 4 and z 0.
        /// </summary>
        private Vector3 m_CurrentPosition = new Vector3(0, 4, 0);

        [SerializeField] private PassBomb m_Bomb;

        public PassServerSceneContext PassSceneContext { get; set; }

        protected void Awake()
        {
            IPassSceneContextInjectorExtensions.Inject(this, gameObject);
            m_RespawnTime = PassRules.Instance.CoinSpawnTimer;
        }

        void Update()
        {
            if (m_Bomb.CurrentPlayer != null)
            {
                // When nobody holds the bomb, the spawner keeps its last x.
                m_CurrentPosition.x = m_Bomb.CurrentPlayer.transform.position.x;
            }

            transform.position = m_CurrentPosition;

            if (!m_CanSpawn)
                return;

            m_Timer -= Time.deltaTime;

            if (m_Timer <= 0)
            {
                // The timer is reset to the full interval rather than adding it to the remainder,
                // so at most one coin spawns per frame and any overshoot below zero is dropped.
                m_Timer = m_RespawnTime;
                SpawnCoin();
            }
        }
        
        private void SpawnCoin()
        {
            m_SpawnedCoins.Add(Instantiate(m_coinPrefab, transform.position, Quaternion.identity));
        }

        public void StartSpawning()
        {
            m_CanSpawn = true;
            m_Timer = 0;
        }

        public void StopSpawning(bool destroySpawnedCoins)
        {
            m_CanSpawn = false;
            m_Timer = m_RespawnTime;

            if (destroySpawnedCoins)
            {
                // Unity's overloaded == makes destroyed objects compare equal to null, so coins
                // already destroyed elsewhere are skipped.
                for (int i = 0; i < m_SpawnedCoins.Count; ++i)
                {
                    if (m_SpawnedCoins[i] != null)
                    {
                        Destroy(m_SpawnedCoins[i]);
                    }
                }
            }
        }
    }
} //	NAMESPACE
