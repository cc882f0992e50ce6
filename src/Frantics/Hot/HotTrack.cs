/*
 * Holds the references for one track section: spawn manager, finish transform, start and end local
 * positions, allowed time and a cap on coin rows. The coin spawners among its children are
 * collected in Awake. Each time the track is enabled, a random subset of them, at most the cap,
 * spawns coins, and disabling the track clears every spawner. In the editor, OnValidate creates
 * any missing start or end marker.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Hot{
    //! Inner track on which our players must travel.
    public class HotTrack : MonoBehaviour
    {
        public SpawnManager Spawn
        {
            get
            {
                return m_Spawn;
            }
        }

        public Transform FinishPos
        {
            get
            {
                return m_FinishPos;
            }
        }

        public Vector3 StartPosition
        {
            get
            {
                // This is a local position relative to the marker's parent, which is this track
                // when OnValidate created the marker.
                return m_StartPositionObject.localPosition;
            }
        }

        public Vector3 EndPosition
        {
            get
            {
                return m_EndPositionObject.localPosition;
            }
        }

        public float AllowedTime{
            get{
                return m_AllowedTime;
            }
        }

        public int MaxCoinRows{
            get{
                return m_MaxCoinRows;
            }
        }

        void Awake()
        {
            // Awake runs before the first OnEnable, so the first activation already has the
            // spawner array. GetComponentsInChildren skips inactive children by default.
            m_AllCoinSpawners = GetComponentsInChildren<HotCoinSpawner>();
        }

        void OnEnable()
        {
            if (m_AllCoinSpawners == null)
            {
                return;
            }

            // Sorting by a random key shuffles the spawners, and Take keeps at most m_MaxCoinRows
            // of them. For example, 5 spawners with a cap of 2 gives 2 random spawners. A cap
            // above the spawner count uses all of them, and a cap of 0 spawns no coins.
            var spawners = m_AllCoinSpawners.OrderBy(x => Random.Range(0, int.MaxValue)).Take(m_MaxCoinRows).ToArray();
            foreach (var item in spawners)
            {
                item.SpawnCoins();
            }
        }

        void OnDisable()
        {
            if (m_AllCoinSpawners == null){
                return;
            }

            // Every spawner is cleared, not only the ones picked in OnEnable, so no coins remain
            // from an earlier activation.
            for (int i = 0; i < m_AllCoinSpawners.Length; i++)
            {
                HotCoinSpawner spawner = m_AllCoinSpawners[i];
                spawner.ClearCoins();
            }
        }

        [SerializeField] SpawnManager m_Spawn;
        [SerializeField] Transform m_FinishPos;
        [SerializeField] Transform m_StartPositionObject;
        [SerializeField] Transform m_EndPositionObject;
        [SerializeField] float m_AllowedTime;
        [SerializeField] int m_MaxCoinRows;

        HotCoinSpawner[] m_AllCoinSpawners;

        /// <summary>
        /// Creating the markers as children keeps StartPosition and EndPosition from reading a
        /// missing transform.
        /// </summary>
        void OnValidate()
        {
            if (m_StartPositionObject == null)
            {
                m_StartPositionObject = new GameObject("TrackStartPosition").transform;
                m_StartPositionObject.SetParent(transform);
            }
            if (m_EndPositionObject == null)
            {
                m_EndPositionObject = new GameObject("TrackEndPosition").transform;
                m_EndPositionObject.SetParent(transform);
            }
        }
    }
}
