/*
 * Owns the list of lanes set in the inspector. A lane's position in that list is its ID:
 * InitializeLanes passes each lane its index, and every lookup here checks the ID against the list
 * bounds before indexing.
 */
using Frantics.Core;
using System;
using UnityEngine;
using System.Collections.Generic;
using GalvoNor;

namespace Frantics.Jog
{
    public class JogLaneManager : BaseGameObject, IJogSceneContextInjector
    {
        //Manually added references
        public JogSceneContext JogSceneContext { get; set; }

        [SerializeField]
        private List<JogLane> m_Lanes = new List<JogLane>();

        public int NumLanes { get { return m_Lanes.Count; } }

        protected override void Awake()
        {
            base.Awake();

            // Manually inject
            this.Inject(gameObject);
        }

        /// <summary>
        /// Retrieves the lane with the corresponding ID if it exists, else it logs the attempt and returns null.
        /// </summary>
        public JogLane GetLaneByIndex(int laneId)
        {
            if (!IsLaneIdValid(laneId))
            {
                // An out-of-range ID, negative or at least the lane count, is logged and gives
                // null rather than an exception.
                D.GameLog("Tried going outside lanes: " + laneId + " vs " + m_Lanes.Count);
                return null;
            }
            return m_Lanes[laneId];
        }

        /// <summary>
        /// Validates the lane ID.
        /// </summary>
        /// <param name="laneId">Lane ID.</param>
        private bool IsLaneIdValid(int laneId)
        {
            // Valid IDs run from 0 to the lane count minus 1; with no lanes none are valid.
            if (laneId < 0 || laneId >= m_Lanes.Count)
            {
                return false;
            }
            return true;
        }

        public void InitializeLanes()
        {
            for (int i = 0; i < m_Lanes.Count; ++i)
            {
                m_Lanes[i].Initialize(i);
            }
        }

        private Vector3 GetLanePosition(int laneId)
        {
            if (!IsLaneIdValid(laneId))
            {
                D.GameError("Invalid laneId " + laneId);
                // An invalid ID logs an error and gives the origin, so GetLaneHorizontalPosition
                // returns 0 for it.
                return Vector3.zero;
            }

            return m_Lanes[laneId].cachedTransform.position;
        }

        public Vector3 GetLaneLocalPosition(int laneId)
        {
            if (!IsLaneIdValid(laneId))
            {
                D.GameError("Invalid laneId " + laneId);
                return Vector3.zero;
            }

            return m_Lanes[laneId].cachedTransform.localPosition;
        }

        public float GetLaneHorizontalPosition(int laneID)
        {
            // World x of the lane, unlike GetLaneLocalPosition, which is relative to the lane's
            // parent.
            return GetLanePosition(laneID).x;
        }

        public void ClearLanes()
        {
            for(int i = 0; i < m_Lanes.Count; ++i)
            {
                m_Lanes[i].Clear();
            }
        }
    }
}
