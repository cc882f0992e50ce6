/*
 * Makes a lane obstacle react when a player touches it. Solid collisions and trigger overlaps both
 * go through OnTriggerEnter, which raises a HitAnObstacle event, may play a particle effect, may
 * switch on gravity with an impulse, and marks the obstacle as triggered. Switching on gravity
 * also wakes the linked m_AlsoAwakenTarget through the same method, so a chain of linked obstacles
 * falls together, and a coroutine marks that link as triggered two frames later. Once triggered,
 * an obstacle ignores further contacts unless m_CanTriggerMultiple is set.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogSingleLaneObstacle : BaseGameObject
    {
        [SerializeField]
        private bool m_EnableGravityOnTrigger = true;
        [SerializeField]
        private bool m_EnableGravityOnDeath = true;
        [SerializeField]
        private bool m_CanTriggerMultiple;
        [SerializeField]
        private bool m_AlsoTriggerOtherTarget = true;
        [SerializeField]
        private JogSingleLaneObstacle m_AlsoAwakenTarget;
        [SerializeField]
        private Vector3 m_CollisionForce = new Vector3(0, 2, 15);
        [SerializeField]
        private GameObject m_SplatPrafb;
        [SerializeField]
        private Vector3 m_SplatOffset = Vector3.zero;
        [SerializeField]
        private Transform m_ParticleEffectTransform;
        [SerializeField]
        private ParticleList.ParticleSystems m_ParticleEffect;
        [SerializeField]
        private float m_EffectDuration = 2;

        /// <summary>
        /// Set by SetTriggered, both after a player hit and for linked targets woken by another
        /// obstacle.
        /// </summary>
        private bool m_HasTriggered;

        /// <summary>
        /// The impulse is applied only when a Rigidbody is cached, but the linked target is woken
        /// even without one.
        /// </summary>
        private void EnableGravity(bool directHit)
        {
            if (cachedRigidbody != null)
            {
                cachedRigidbody.useGravity = true;

                Vector3 collsionForce = m_CollisionForce;
                // A sideways force is randomised: x grows by 0 to 1 and gets a random sign, so an
                // x of 2 becomes a value between 2 and 3 pushing left or right. A zero x stays
                // zero, so the obstacle gets no sideways push.
                if (Mathf.Abs(collsionForce.x) > Mathf.Epsilon)
                {
                    var randomDir = Random.Range(-1.0f, 1.0f) >= 0 ? 1f : -1f;
                    collsionForce.x += Random.Range(0, 1.0f);
                    collsionForce.x *= randomDir;
                }
                cachedRigidbody.AddForce(collsionForce, ForceMode.Impulse);
            }

            if (m_AlsoAwakenTarget != null)
            {
                // Recursing also wakes the target's own linked target, following the whole chain.
                m_AlsoAwakenTarget.EnableGravity(false);
                if (m_AlsoTriggerOtherTarget)
                {
                    // The coroutine runs on this obstacle, not on the target.
                    StartCoroutine(TriggerDelayed(m_AlsoAwakenTarget));
                }
            }
        }

        private System.Collections.IEnumerator TriggerDelayed(JogSingleLaneObstacle target)
        {
            // The two end-of-frame waits mean the target's triggered state and layer change land
            // two frames after its gravity is switched on.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            target.SetTriggered();
        }

        private void SetTriggered()
        {
            m_HasTriggered = true;
            // Moving to the NonGroundCollision layer changes what the obstacle collides with from
            // here on.
            gameObject.layer = LayerMask.NameToLayer("NonGroundCollision");
        }

        private void OnCollisionEnter(Collision other)
        {
            // Forwards solid collisions, so non-trigger colliders follow the same rules as trigger
            // volumes.
            OnTriggerEnter(other.collider);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_HasTriggered && !m_CanTriggerMultiple)
            {
                return;
            }

            // Only colliders whose own GameObject carries a JogPlayer count; anything else is
            // ignored and does not mark the obstacle.
            var player = other.gameObject.GetComponent<JogPlayer>();

            if (player != null)
            {
                KNEvents.Instance.Raise(new HitAnObstacle
                {
                    PlayerId = player.PlayerID,
                    Obstacle = cachedGameObject,
                    SplatPrefab = m_SplatPrafb,
                    UsePlayerPosition = false,
                    Offset = m_SplatOffset
                });

                if (m_ParticleEffect != ParticleList.ParticleSystems.NONE)
                {
                    // Falls back to the obstacle's own transform when no effect transform is
                    // assigned; the effect plays at zero offset from that parent.
                    Transform parentTransform = m_ParticleEffectTransform == null ? cachedTransform : m_ParticleEffectTransform;
                    ParticleHelper.PlayParticleSystem(m_ParticleEffect, Vector3.zero, Vector3.up, m_EffectDuration, false, parentTransform, false);
                }

                // Gravity is enabled on any contact, or only once the player has no lives left.
                if (m_EnableGravityOnTrigger || (m_EnableGravityOnDeath && player.GetLives() <= 0))
                {
                    EnableGravity(true);
                }

                // The obstacle is marked after every player hit, whether or not gravity was
                // enabled.
                SetTriggered();
            }
        }
    }
}
