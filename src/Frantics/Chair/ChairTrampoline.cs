/*
 * Trampoline that launches a chair player. A player entering its trigger disables the collider.
 * After a short delay, the trap plays its spring animation, raises TrampolineTriggered, applies
 * the rules' impulse and optionally slow motion, and then resets after the cooldown.
 */
using DG.Tweening;
using GalvoNor;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Core;

namespace Frantics.Chair
{
    [RequireComponent(typeof(Animator))]
    public class ChairTrampoline : BaseGameObject
    {
        [SerializeField]
        Animator m_Animator;

        ChairPlayer m_TriggeredPlayer;

        [SerializeField]
        float m_ActivateTimeDelay = 0.2f;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Clearing both triggers and re-enabling the box collider lets a re-enabled trampoline
            // fire again.
            m_Animator.ResetTrigger("SpringUp");
            m_Animator.ResetTrigger("SpringDown");
            GetComponent<BoxCollider>().enabled = true;
        }

        public void OnTriggerEnter(Collider other)
        {
            var player = other.GetComponent<ServerPlayer>();
            if (player != null)
            {
                // Disabling the collider blocks further triggers until ResetTrap re-enables it.
                GetComponent<Collider>().enabled = false;
                // The cast throws if the entering ServerPlayer is not a ChairPlayer.
                m_TriggeredPlayer = (ChairPlayer)player;
                Invoke("ActivateTrap", m_ActivateTimeDelay);
            }
        }

        void ActivateTrap()
        {
            m_Animator.SetTrigger("SpringUp");

            // sound + event
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOING);
            KNEvents.Instance.Raise(new TrampolineTriggered{Trampoline = this, Player = m_TriggeredPlayer});

            m_TriggeredPlayer.cachedRigidbody.AddForce(ChairRules.Instance.TrampolineForce, ForceMode.Impulse);
            
            if (ChairRules.Instance.TrampolineUseSlowMo) {
                TimeManager.Instance.StartSlowMo(ChairRules.Instance.TrampolineSlowMoDuration, -1);
            }

            // The cooldown starts when the trap fires, not when the player lands.
            Invoke("ResetTrap", ChairRules.Instance.TrampolineCooldown);
        }

        [ContextMenu("ResetTrap")]
        void ResetTrap()
        {
            m_Animator.SetTrigger("SpringDown");

            GetComponent<BoxCollider>().enabled = true;
        }
    }
}
