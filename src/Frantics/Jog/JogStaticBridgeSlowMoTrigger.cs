/*
 * Tracks one slow-motion pad at the bridge by counting the players on it; Triggered is true while
 * at least one is there. Each player entry and exit notifies the JogStaticBridgeSlowMo on an
 * ancestor, which then re-checks all its pads.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticBridgeSlowMoTrigger : BaseGameObject
    {
        private bool m_Triggered;

        private int m_PlayerCount;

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
                // The voice line plays when a player steps onto the pad while it is not held.
                if (!m_Triggered)
                {
                    // The collaborate voice line uses the entering player's avatar.
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_COLLABORATE, player.AvatarInfo.AvatarID, false);
                }

                // The count and flag are set before the parent is notified, so the parent's check
                // already sees this pad as held.
                m_PlayerCount++;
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
                // Exit clears the flag once the last player has left the pad.
                m_PlayerCount--;
                m_Triggered = m_PlayerCount > 0;
                // Notifying after the flag is updated lets the parent see the pad as free once the
                // count reaches zero.
                transform.GetComponentInParent<JogStaticBridgeSlowMo>().DecrementTriggerCount();
            }
        }
    }
}
