/*
 * Spawns heat-seeking missiles as children of this object and keeps them in a list so ClearDangers
 * can explode and destroy any still alive. Each missile is placed at the spawn point and
 * initialised with its target player.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyDangerManager : BaseGameObject
    {
        [SerializeField]
        private GameObject m_HeatSeekingMissilePrefab;
        [SerializeField]
        private Transform m_MissileSpawnPoint;

        private List<GameObject> m_Dangers = new List<GameObject>();

        public void ClearDangers()
        {
            foreach (var danger in m_Dangers)
            {
                // Entries already destroyed compare equal to null under Unity's equality and are
                // skipped; every live entry must carry a BouncyHeatSeekingMissile.
                if (danger)
                {
                    danger.GetComponent<BouncyHeatSeekingMissile>().Explode(false);
                    Destroy(danger);
                }
            }
            m_Dangers.Clear();
        }

        private GameObject SpawnDanger(GameObject prefab, Vector3 position)
        {
            var spawned = Instantiate(prefab, transform);
            // Position is set after instantiating under this transform, which gives the missile a
            // world-space placement.
            spawned.transform.position = position;
            m_Dangers.Add(spawned);
            return spawned;
        }

        public BouncyHeatSeekingMissile SpawnHeatSeekingMissile(BouncyPlayer bouncyPlayer)
        {
            var spawnedDanger = SpawnDanger(m_HeatSeekingMissilePrefab, m_MissileSpawnPoint.position);
            var missile = spawnedDanger.GetComponent<BouncyHeatSeekingMissile>();
            missile.Init(bouncyPlayer);
            return missile;
        }
    }
}
