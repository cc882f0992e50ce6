/*
 * Banana trap on a finite state machine that stuns players after a short delay. On enable it hides
 * a ground object, either assigned or found by raycast, and shows it again when disabled. SetOwner
 * arms the trap only after a delay. OnTriggerEnter filters for a vulnerable FinalPlayer with a
 * rigidbody, plays a slip sound and schedules ActivateTriggerAnimation. That method plays
 * particles, stuns the player, hides the element and destroys the banana after the rules' delay.
 */
using System.Linq;
using GalvoNor;
using UnityEngine;

namespace Frantics.Final
{
    public class FinalBanana : FiniteStateMachine
    {
        [SerializeField] private GameObject m_VisualElement;
        [SerializeField] private float m_ActivateTimeDelay = .2f;
        [SerializeField] private float m_ActivationDelayInSecondsExplodeThingDuration=1f;

        private Rigidbody m_LatestCollidedRigidbody;
        private FP_Bike_Banana m_OwnerPlayer;
        private float m_ActivateAllowedTime;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // if we don't have a visual element, find it by cast down, that we always will be dropping here
            if (m_VisualElement == null)
            {
                // The ray starts 5 units up, offset half a unit on x and z, and goes down 10
                // units, so it hits only GameplayGround colliders within 5 units below that point.
                var hits = Physics.RaycastAll(
                    cachedTransform.position + new Vector3(0.5f, 5, -0.5f),
                    Vector3.down, 10,
                    1 << LayerMask.NameToLayer("GameplayGround"));

                if (hits.Length > 0)
                {
                    m_VisualElement = hits.ToList()
                        .Where(h => (h.collider.gameObject != gameObject)).First().collider
                        .gameObject;
                }
            }
            
            if (m_VisualElement != null)
            {
                m_VisualElement.SetActive(false);
            }
        }

        public void SetOwner(FP_Bike_Banana ownerPlayer)
        {
            m_OwnerPlayer = ownerPlayer;
            // Before SetOwner is called, m_ActivateAllowedTime stays 0, so the trap is live at
            // once.
            m_ActivateAllowedTime = Time.time + m_ActivationDelayInSecondsExplodeThingDuration;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            if (m_VisualElement != null)
            {
                m_VisualElement.SetActive(true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnTriggerEnter(Collider other)
        {
            // never activate another triggers before the delay has passed
            if (Time.time < m_ActivateAllowedTime)
            {
                return;
            }
            
            if (!other.GetComponentInParent<FinalPlayer>())
            {
                return;
            }

            // Invulnerable
            if (other.GetComponentInParent<FinalPlayer>().IsInvulnerable)
            {
                return;
            }

            var rb = other.GetComponentInParent<Rigidbody>();

            if (rb == null)
            {
                return;
            }
            
            // The delayed call reads this field, so a later entry before it fires replaces the
            // player who gets stunned.
            m_LatestCollidedRigidbody = rb;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_SLIPPINGONBANANA);
            // Invoke looks the method up by name, so renaming ActivateTriggerAnimation breaks the
            // delayed call.
            Invoke("ActivateTriggerAnimation", m_ActivateTimeDelay);
        }
        
        public void SetVisibility(bool isVisible)
        {
            if (m_VisualElement)
            {
                m_VisualElement.SetActive(isVisible);
            }
        }
        
        void ActivateTriggerAnimation()
        {
            ParticleHelper.PlayParticleSystem(FinalRules.Instance.MineParticlesHit, cachedTransform.position, Vector3.up, -1);
            FinalPlayer player  = m_LatestCollidedRigidbody.GetComponentInParent<FinalPlayer>();
            player.SetStunned();
            SetVisibility(false);
            // Destroying the object runs OnDisable, which turns the visual element back on after
            // SetVisibility(false) hid it.
            Destroy(gameObject, FinalRules.Instance.MineDestroyTimeDelay);
        }
    }
}
