using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    /// <summary>
    /// Pad whose state feeds JogStaticBridgeSlowMo; it needs that component on a parent.
    /// </summary>
    public class JogStaticBridgeSlowMoTrigger : BaseGameObject
    {
        private bool m_Triggered;

        private bool m_Deactivated;

        public bool Triggered
        {
            get
            {
                return m_Triggered;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_Deactivated)
            {
                return;
            }
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                // The voice line plays only on the first step onto the pad.
                if (!m_Triggered)
                {
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_COLLABORATE, player.AvatarInfo.AvatarID, false);
                }

                m_Triggered = true;
                transform.GetComponentInParent<JogStaticBridgeSlowMo>().IncrementTriggerCount();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (m_Deactivated)
            {
                return;
            }
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                // Exit also sets the flag to true, so once stepped on the pad stays counted as
                // held.
                m_Triggered = true;
                transform.GetComponentInParent<JogStaticBridgeSlowMo>().DecrementTriggerCount();
            }
        }
    }
}
