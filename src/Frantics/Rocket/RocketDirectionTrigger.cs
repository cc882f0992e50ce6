/*
 * When any collider enters the trigger, both play-area limiters are pointed along the unit vector
 * from this object towards nextDirection, so the two always share one direction.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketDirectionTrigger : BaseGameObject
    {
        [SerializeField]
        RocketPlayAreaLimiter m_Uplimiter;
        [SerializeField]
        RocketPlayAreaLimiter m_Downlimiter;
        [SerializeField]
        Transform nextDirection;

        void OnTriggerEnter(Collider other)
        {
            Vector3 direction = (nextDirection.position - transform.position).normalized;
            Debug.Log("Change direction");
            m_Uplimiter.m_direction = direction;
            m_Downlimiter.m_direction = direction;
        }
    }
}
