/*
 * Hands out spawn places by cycling through lane entries, each listing the player counts it
 * serves, and picking the next one whose list holds the current item count. GetNextSpawnPoint and
 * GetNextLaneId share one cursor, so each call to either advances past the entry it returned, and
 * Reset puts the search back at the first entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Jog
{
    public class SpawnInLane : SpawnManager
    {
        [System.Serializable]
        class LaneSpawnpoint
        {
            [SerializeField]
            public JogLane Lane;
            [SerializeField]
            public List<int> PlayerCount;
        }

        int m_CurrentPos = 0;

        [SerializeField]
        Vector3 m_PosOffset = Vector3.zero;

        [SerializeField]
        Vector3 m_RotOffset = Vector3.zero;

        [SerializeField]
        List<LaneSpawnpoint> m_LaneSpawnpoints = new List<LaneSpawnpoint>();

        public override void Init(int numberOfItems)
        {
            base.Init(numberOfItems);
        }

        /// <summary>
        /// Example: with three entries and the cursor at 1, if entry 1 lacks the count and entry 2
        /// has it, entry 2 is chosen and the cursor wraps to 0.
        /// </summary>
        public override Transform GetNextSpawnPoint()
        {
            Transform spawn = null;
            for (int i = 0; i < m_LaneSpawnpoints.Count; i++)
            {
                int idx = (m_CurrentPos + i) % m_LaneSpawnpoints.Count;
                LaneSpawnpoint s = m_LaneSpawnpoints[idx];
                if (s.PlayerCount.Contains(m_NumberOfItems))
                {
                    m_CurrentPos = idx;
                    spawn = m_LaneSpawnpoints[m_CurrentPos].Lane.cachedTransform;
                    break;
                }
            }

            if(spawn == null)
            {
                D.GameError("Couldn't find a spawn point.", null);
                return spawn;
            }

            GameObject tempGo = new GameObject();
            Transform tempTr = tempGo.transform;
            tempTr.position = spawn.position + m_PosOffset;
            // The position offset is added in world space, while the rotation offset is applied
            // after the lane's rotation, so it turns relative to the lane.
            tempTr.rotation = spawn.rotation * Quaternion.Euler(m_RotOffset);
            // Unity defers Destroy until the end of the current frame, so the returned transform
            // is only readable within the same frame.
            Destroy(tempGo);

            m_CurrentPos = (m_CurrentPos + 1) % m_LaneSpawnpoints.Count;
            return tempTr;
        }
        /// <summary>
        /// The index is ignored; spawns follow the shared cursor.
        /// </summary>
        public override Transform GetNextSpawnPoint(int index)
        {
            return GetNextSpawnPoint();
        }

        /// <summary>
        /// Returns the position of the chosen entry in the inspector list, not a property of its
        /// lane, or -1 after logging an error when no entry matches.
        /// </summary>
        public int GetNextLaneId()
        {
            int lane = -1;
            for (int i = 0; i < m_LaneSpawnpoints.Count; i++)
            {
                int idx = (m_CurrentPos + i) % m_LaneSpawnpoints.Count;
                LaneSpawnpoint s = m_LaneSpawnpoints[idx];
                if(s.PlayerCount.Contains(m_NumberOfItems))
                {
                    m_CurrentPos = idx;
                    lane = m_CurrentPos;
                    break;
                }
            }
            
            if(lane < 0)
            {
                D.GameError("Couldn't find a lane.", null);
                return lane;
            }

            m_CurrentPos = (m_CurrentPos + 1) % m_LaneSpawnpoints.Count;
            return lane;
        }

        public override void Reset()
        {
            m_CurrentPos = 0;
        }

        void OnDrawGizmos()
        {
            for (int i = 0; i < m_LaneSpawnpoints.Count; ++i)
            {
                if(m_LaneSpawnpoints[i].Lane != null)
                {
                    Gizmos.color = Color.green;
                    Vector3 pos = m_LaneSpawnpoints[i].Lane.cachedTransform.position + m_PosOffset;
                    Gizmos.DrawSphere(pos, 0.6f);
                }
            }
        }
    }
}
