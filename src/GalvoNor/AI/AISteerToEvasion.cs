/*
 * A steering force that reacts only while the target is within SafetyDistance. It then returns the
 * unnormalized vector from this object to the target's last sampled position. The target position
 * is resampled every TimeToNextPosition seconds, so the force follows a slightly stale position.
 */
using UnityEngine;

namespace GalvoNor.AI
{
    public class AISteerToEvasion : AISteering
    {
        [SerializeField]
        private Transform m_Self;
        [SerializeField]
        private Transform m_Target;
        [SerializeField]
        private float m_SafetyDistance = 2;
        [SerializeField]
        private float m_TimeToNextPosition;

        private float m_LeftTimeToNextPosition;
        private Vector3 m_TargetPosition;

        public float SafetyDistance
        {
            get { return m_SafetyDistance; }
            set { m_SafetyDistance = value; }
        }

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
            get { return m_TimeToNextPosition; }
            set { m_TimeToNextPosition = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            SafetyDistance = m_SafetyDistance;
            // Overwrites any serialized Self with this object's own transform.
            m_Self = transform;
        }

        protected override Vector3 CalculateForce()
        {
            if (m_Target == null)
                return Vector3.zero;
            if (!m_Self)
                m_Self = transform;

            // The countdown starts at zero, so the first call samples the target at once. A
            // TimeToNextPosition of 0 resamples on every call.
            m_LeftTimeToNextPosition -= Time.deltaTime;
            if (m_LeftTimeToNextPosition <= 0 && m_Target != null)
            {
                m_TargetPosition = m_Target.position;
                m_LeftTimeToNextPosition = m_TimeToNextPosition;
            }
            // The range test uses the target's live position, while the returned vector uses the
            // sampled one.
            if (Vector3.Distance(Self.position, m_Target.position) > m_SafetyDistance)
                return Vector3.zero;
                
            return m_TargetPosition - Self.position;
        }
    }
}
