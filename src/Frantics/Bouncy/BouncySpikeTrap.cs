/*
 * A trap that moves its spike transform between a raised and a lowered local height, and kills a
 * BouncyPlayer that enters its trigger while it is active. SetActive stores the state through the
 * base class, places the spikes and hides the raise warning that the spike manager shows before
 * raising.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncySpikeTrap : BouncyTrap
    {
        [SerializeField]
        private Transform m_Spikes = null;
        [SerializeField]
        private GameObject m_SpikesWarning = null;
        [SerializeField]
        private float m_LoweredYPos = -0.4f;
        [SerializeField]
        private float m_RaisedYPos = 0.5f;

        public override void SetActive(bool active)
        {
            base.SetActive(active);
            Vector3 position = m_Spikes.localPosition;
            // Only the local y changes; x and z keep their current values.
            position.y = (active) ? m_RaisedYPos : m_LoweredYPos;
            m_Spikes.localPosition = position;

            ShowRaiseWarning(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (IsActive)
            {

                // The player component may sit on the collider's own object or on one of its
                // parents, for example when a child collider of the player enters.
                BouncyPlayer player = null;
                if (other.GetComponent<BouncyPlayer>() != null)
                {
                    player = other.GetComponent<BouncyPlayer>();
                }
                else if (other.transform.GetComponentInParent<BouncyPlayer>())
                {
                    player = other.transform.GetComponentInParent<BouncyPlayer>();
                }

                if (player != null)
                {
                    player.Kill();
                }
            }
        }

        public void ShowRaiseWarning(bool show)
        {
            m_SpikesWarning.SetActive(show);
        }
    }
}
