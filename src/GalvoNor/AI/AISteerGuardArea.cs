/*
 * A steering force that pulls the object back toward a guarded target once it strays. There is no
 * force within DistanceForMinForce of the target. Between the two distances the force ramps
 * linearly, and it reaches MaxForce at DistanceForMaxForce and beyond. The vector points from the
 * target to this object, and AIGyroMovement maps it to input with its axis flips.
 */
using UnityEngine;

namespace GalvoNor.AI
{
    public class AISteerGuardArea : AISteering
    {
        [SerializeField]
        private Transform m_Target;
        [SerializeField]
        private float m_DistanceForMinForce = 2;
        [SerializeField]
        private float m_DistanceForMaxForce = 4;
        [SerializeField]
        private float m_MaxForce = 1;

        public float DistanceForMinForce
        {
            get { return m_DistanceForMinForce; }
            set { m_DistanceForMinForce = value; }
        }
        public float DistanceForMaxForce
        {
            get { return m_DistanceForMaxForce; }
            set { m_DistanceForMaxForce = value; }
        }
        public float MaxForce
        {
            get { return m_MaxForce; }
            set { m_MaxForce = value; }
        }
        

        public Transform Target
        {
            set { m_Target = value; }
        }

        protected override Vector3 CalculateForce()
        {
            if (m_Target == null)
                return Vector3.zero;

            // Guards the division below: equal distances would divide by zero, and a reversed pair
            // would invert the ramp.
            if (m_DistanceForMaxForce <= m_DistanceForMinForce)
            {
                D.GameWarning("DistanceForMaxForce must be larger than DistanceForMinForce!", null);
                return Vector3.zero;
            }
                
                

            float distanceFromTarget = Vector3.Distance(cachedTransform.position, m_Target.position);

            // With min 2, max 4 and MaxForce 1, a distance of 3 gives (3 - 2) / (4 - 2) = 0.5 and
            // a force of 0.5. A distance of 6 clamps to 1.
            if (distanceFromTarget < m_DistanceForMinForce)
                return Vector3.zero;

            // if m_DistanceForMinForce is say 5 and m_DistanceForMaxForce is say 10 and distance from target is 6
            // then (6 - 5) / (10 - 5)) = 1/5 = 0.2;
            float force = Mathf.Clamp01((distanceFromTarget - m_DistanceForMinForce) / (m_DistanceForMaxForce - m_DistanceForMinForce)) * m_MaxForce;
            Vector3 seek = (cachedTransform.position - m_Target.position).normalized;
            return seek * force;
        }
    }
}
