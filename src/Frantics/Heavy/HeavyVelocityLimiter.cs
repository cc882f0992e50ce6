/*
 * For a set duration, multiplies a rigidbody's horizontal velocity by a fixed rate each physics
 * step, leaving vertical speed untouched.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyVelocityLimiter : BaseGameObject
    {
        private float m_SpeedReductionRate;
        private float m_SpeedReductionTimer;

        private void FixedUpdate()
        {
            if (m_SpeedReductionTimer > 0)
            {
                // The timer is decremented before the velocity is scaled, so the final partial
                // step still applies: 0.05 s at a 0.02 s step gives three steps, and a rate of 0.9
                // leaves 0.729 of the speed.
                m_SpeedReductionTimer -= Time.fixedDeltaTime;

                if (cachedRigidbody == null)
                {
                    // Without a rigidbody the reduction is cancelled outright.
                    m_SpeedReductionTimer = 0;
                    return;
                }

                cachedRigidbody.velocity = new Vector3(cachedRigidbody.velocity.x * m_SpeedReductionRate, cachedRigidbody.velocity.y, cachedRigidbody.velocity.z * m_SpeedReductionRate);
            }
        }

        /// <summary>
        /// A new call replaces both the rate and the remaining time rather than stacking.
        /// </summary>
        public void StartHorizontalSpeedReduction(float rate, float duration)
        {
            m_SpeedReductionRate = rate;
            m_SpeedReductionTimer = duration;
        }
    }
}
