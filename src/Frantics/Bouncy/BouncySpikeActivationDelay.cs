/*
 * Disables this object's collider when a BouncyPlayer enters it and re-enables it after
 * BouncyRules.SpikeDelay seconds. Update checks the elapsed time against Time.time.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncySpikeActivationDelay : MonoBehaviour
    {
        private Collider m_Collider;
        private float m_ActivateTime;
        /// <summary>
        /// Starts true, so Update does nothing until the first player hit.
        /// </summary>
        private bool m_Active = true;

        private void Start()
        {
            m_Collider = GetComponent<Collider>();
        }

        private void Update()
        {
            if(m_Active) {
                return;
            }
            // Example: a hit at 10.0s with SpikeDelay 0.2 re-enables the collider on the first
            // frame after 10.2s.
            if (m_ActivateTime < Time.time)
            {
                if (m_Collider != null)
                {
                    m_Collider.enabled = true;
                }
                m_Active = true;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<BouncyPlayer>() != null)
            {
                if (m_Collider != null)
                {
                    m_Collider.enabled = false;
                }
                m_ActivateTime = Time.time + BouncyRules.Instance.SpikeDelay;
                m_Active = false;
            }
        }
    }
}
