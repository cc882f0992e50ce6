/*
 * Raised block made of a ramp collider and a flat ground collider. It answers position queries by
 * testing the colliders' world-space bounds after moving the query point down by m_ContactOffset.
 */
using System;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogElevation : BaseGameObject, IJogSceneContextInjector
    {
        [SerializeField]
        private BoxCollider m_RampCollider;
        [SerializeField]
        private BoxCollider m_GroundCollider;
        /// <summary>
        /// Moving the point down by 0.01 makes a point resting on a collider's top face count as
        /// inside it.
        /// </summary>
        [SerializeField]        
        private Vector3 m_ContactOffset = Vector3.up * 0.01f;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public float GetHeightAt(Vector3 position)
        {
            float height = 0f;
            position -= m_ContactOffset;

            if ((m_RampCollider.bounds.Contains(position)) || (m_GroundCollider.bounds.Contains(position)))
            {
                // Both ramp and ground give the same height: the ground collider's height rounded
                // down, so a size.y of 2.7 gives 2. Outside both colliders the result is 0.
                height = Mathf.Floor(m_GroundCollider.bounds.size.y);
            }

            return height;
        }

        public bool IsColliderRamp(Collider collider)
        {            
            return m_RampCollider == collider;
        }

        public bool IsColliderGround(Collider collider)
        {           
            return m_GroundCollider == collider;
        }

        public bool IsOnRamp(Vector3 position)
        {
            position -= m_ContactOffset;
            return (m_RampCollider.bounds.Contains(position));
        }

        public bool IsOnGround(Vector3 position)
        {            
            position -= m_ContactOffset;
            return (m_GroundCollider.bounds.Contains(position));
        }

        /// <summary>
        /// Only the flat ground allows horizontal placement, not the ramp.
        /// </summary>
        public bool CanPlaceHorizontallyAt(Vector3 position)
        {                     
            position -= m_ContactOffset;
            if (m_GroundCollider.bounds.Contains(position))
            {
                return true;
            }
            return false;
        }
    }
}
