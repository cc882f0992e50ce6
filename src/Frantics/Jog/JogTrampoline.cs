/*
 * Springs a trampoline when a player enters it. The collider is switched off so the trampoline
 * fires only once, the spring animation and boing sound play, a TrampolineTriggered event carries
 * the player, and slow motion starts with the JogRules trampoline settings.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogTrampoline : BaseGameObject, IJogSceneContextInjector
    {
        [SerializeField]
        private Animator m_Animator;

        private JogPlayer m_TriggeredPlayer;
        private bool m_Triggered;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void OnTriggerEnter(Collider other)
        {
            if (m_Triggered)
            {
                return;
            }

            // The ServerPlayer component is looked up on the collider's own GameObject.
            var player = other.GetComponent<Frantics.PlayerComponents.ServerPlayer>();
            if (player != null)
            {
                // Disabling the collider stops further trigger callbacks, alongside the
                // m_Triggered guard set in ActivateTrap.
                GetComponent<Collider>().enabled = false;
                m_TriggeredPlayer = (JogPlayer)(object)player;
                ActivateTrap();
            }
        }

        private void ActivateTrap()
        {
            m_Triggered = true;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOING);
            m_Animator.SetTrigger("SpringUpHalf");

            KNEvents.Instance.Raise(new JogPlayer.TrampolineTriggered()
            {
                player = m_TriggeredPlayer,
            });

            JogSceneContext.StartSlowMo(JogRules.Instance.TrampolineSlowMoFactor, JogRules.Instance.TrampolineSlowMoDuration, 1000);
        }

        /// <summary>
        /// Resets the animation and the flag but disables the BoxCollider, so the trampoline does
        /// not fire again after this call.
        /// </summary>
        private void DeactivateTrap()
        {
            m_Animator.SetTrigger("SpringDown");
            m_Triggered = false;
            GetComponent<BoxCollider>().enabled = false;
        }
    }
}
