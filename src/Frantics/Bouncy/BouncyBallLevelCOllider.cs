/*
 * Marks a hole as filled when a rolling ball enters it. The first rolling ball tagged
 * HurtOrKillPlayer activates the collider, shows the optional object and is told it landed. Later
 * balls are ignored until Activate(false) re-arms it.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyBallLevelCOllider : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_ActivatableObject;

        private bool m_IsActivated;

        public void Activate(bool active)
        {
            m_IsActivated = active;
            if (m_ActivatableObject)
                m_ActivatableObject.gameObject.SetActive(active);
        }

        void OnTriggerEnter(Collider collider)
        {
            // Once activated, further entries are ignored.
            if (m_IsActivated)
            {
                return;
            }

            if (collider.CompareTag("HurtOrKillPlayer"))
            {
                var bouncyRollingBall = collider.GetComponent<BouncyRollingBall>();
                if ((bouncyRollingBall != null) && bouncyRollingBall.IsRolling)
                {
                    Activate(true);
                    bouncyRollingBall.LandedInHole();
                }
            }
        }
    }
}
