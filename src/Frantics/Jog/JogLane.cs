/*
 * Holds one running lane, whose ground height below it is sampled every frame from the active
 * round. Whenever that height falls into a different whole row, it raises Jog_GroundRowChanged
 * with the lane's ID, which JogLaneManager assigns through Initialize.
 */
using Frantics.Core;
using UnityEngine;
using LansaRex.Trophies;
using GalvoNor;

namespace Frantics.Jog
{
    public class JogLane : BaseGameObject, IJogSceneContextInjector
    {
        //Manually added references
        public JogSceneContext JogSceneContext { get; set; }

        /// <summary>
        /// MAX_ROWS and ROW_HEIGHT set the lane's vertical extent in Bounds; POS_SCALER maps height
        /// to rows.
        /// </summary>
        public const int MAX_ROWS = 12;
        public const float ROW_HEIGHT = 1f;
        public const float POS_SCALER = 1f;

        public Transform PlayerTransform { get { return m_PlayerTransform; } }

        [SerializeField]
        private Transform m_PlayerTransform;
        [SerializeField]
        private float m_LaneWidth = 1f;
        [SerializeField]
        private float m_LaneLength = 100f;

        public Bounds Bounds
        {
            get
            {
                var pos = cachedTransform.position;
                // The lane runs from its own z up to world z m_LaneLength. A lane at z 30 with
                // length 100 is 70 deep with its centre at z 65, and is 12 tall with its centre 6
                // above it. A lane past z m_LaneLength gets zero depth.
                var bounds = new Vector3(m_LaneWidth, MAX_ROWS * ROW_HEIGHT, m_LaneLength - pos.z);
                if (bounds.z < 0)
                {
                    bounds.z = 0;
                }
                var center = pos;
                center.z += bounds.z / 2f;
                center.y += MAX_ROWS/2 * ROW_HEIGHT;
                return new Bounds(center, bounds);
            }
        }

        private float m_HeightPositionZOffset = 0;

        public float CurrentHeight {
            get {
                float height = 0f;
                if(this.JogSceneContext != null)
                {
                    // Asks the obstacle manager with lane index 0; with no context or no current
                    // round the height is 0.
                    height = this.JogSceneContext.ObstacleManagerStatic.GetHeightAtLocation(0, transform.position + new Vector3(0f, 0f, m_HeightPositionZOffset));
                }

                return height;
            }
        }
        public int GroundRow
        {
            get
            {
                var height = CurrentHeight;
                // Row is the floor of the height, so 2.7 gives row 2 and -0.3 gives row -1.
                return GetRowFromPosY(height);
            }
        }

        private int m_LastGroundRow = 0;
        private int m_LaneId = -1;

        protected override void Awake()
        {
            base.Awake();

            // Manually inject
            this.Inject(gameObject);

            Clear();
        }

        public void Initialize(int laneId)
        {
            m_LaneId = laneId;
        }

        void Update()
        {
            var groundRow = GroundRow;
            // Raises only on a change, so a steady ground row sends nothing.
            if (groundRow != m_LastGroundRow)
            {
                KNEvents.Instance.Raise(new Jog_GroundRowChanged()
                {
                    GroundRow = groundRow,
                    LaneIndex = m_LaneId
                });
                m_LastGroundRow = groundRow;
            }
        }

        public static int GetRowFromPosY(float posY)
        {
            var gridRow = Mathf.FloorToInt(posY * POS_SCALER);
            return gridRow;
        }

        public void Clear()
        {
            // After a clear, a lane whose ground row is not 0 reports it again on the next Update.
            m_LastGroundRow = 0;
        }

    }
}
