/*
 * A steering force along the vector from a sampled target position to this object, optionally
 * normalized and scaled by ForceModifier. As in AISteerToEvasion, the target is resampled every
 * TimeToNextPosition seconds, and the first call samples at once because the countdown starts at
 * zero.
 */
using UnityEngine;

namespace GalvoNor.AI
{
    public class AISteerToTarget : AISteering
    {
        [SerializeField]
        private Transform m_Self;
        [SerializeField]
        private Transform m_Target;
        [SerializeField]
        private float m_TimeToNextPosition;
        [SerializeField]
        private bool m_NormalizeVector;

        [SerializeField]
        private float m_ForceModifier = 1;

        private float m_LeftTimeToNextPosition;
        private Vector3 m_TargetPosition;

        public Transform Self
        {
            get { return m_Self; }
            set { m_Self = value; }
        }

        public Transform Target
        {
            get { return m_Target; }
            set { m_Target = value; }
        }

        public float TimeToNextPosition
        {
            set { m_TimeToNextPosition = value; }
        }

        public float ForceModifier
        {
            get { return m_ForceModifier; }
            set { m_ForceModifier = value; }
        }

        public bool NormalizeVector
        {
            get { return m_NormalizeVector; }
            set { m_NormalizeVector = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Overwrites any serialized Self with this object's own transform.
            m_Self = transform;
        }

        protected override Vector3 CalculateForce()
        {
            if (!m_Self)
                m_Self = transform;

            m_LeftTimeToNextPosition -= Time.deltaTime;
            // Without a target, the last sample is kept. If none was ever taken, m_TargetPosition
            // stays at the world origin and the vector is this object's own position.
            if (m_LeftTimeToNextPosition <= 0 && m_Target != null)
            {
                m_TargetPosition = m_Target.position;
                m_LeftTimeToNextPosition = m_TimeToNextPosition;
            }

            Vector3 direction = Self.position - m_TargetPosition;
            // For example, self (3, 0, 4) and target (0, 0, 0) give (3, 0, 4), or (0.6, 0, 0.8)
            // when normalized. Either is then multiplied by ForceModifier.
            Vector3 vec = m_NormalizeVector ? direction.normalized : direction ;
            return vec * m_ForceModifier;
        }
    }
}
