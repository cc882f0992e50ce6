using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
    /// <summary>
    /// The arena floor: the ground parts below this object and the colliders that make them up.
    /// </summary>
    public class FinalDestructibleFloor : BaseGameObject
    {
        #region Fields

        private List<FinalGroundPart> m_GroundParts = new List<FinalGroundPart>();
        private List<Collider> m_FloorColliders = new List<Collider>();

        #endregion

        #region Properties

        #endregion

        protected override void Awake()
        {
            base.Awake();

            CollectParts();
        }

        private void CollectParts()
        {
            m_GroundParts.Clear();
            m_GroundParts.AddRange(GetComponentsInChildren<FinalGroundPart>(true));

            // The colliders on this object and below it are the floor, whether or not they belong
            // to a ground part.
            m_FloorColliders.Clear();
            m_FloorColliders.AddRange(GetComponentsInChildren<Collider>(true));
        }

        /// <summary>
        /// Lets a collider pass through (or, with ignore false, collide with) every part of the
        /// floor again.
        /// </summary>
        public void IgnoreCollisionWithFloor(Collider other, bool ignore)
        {
            if (other == null)
            {
                return;
            }

            for (int i = 0; i < m_FloorColliders.Count; i++)
            {
                if (m_FloorColliders[i] != null)
                {
                    Physics.IgnoreCollision(other, m_FloorColliders[i], ignore);
                }
            }
        }

        public void ResetFloor()
        {
            for (int i = 0; i < m_GroundParts.Count; i++)
            {
                m_GroundParts[i].ResetPart();
            }
        }
    }
}
