/*
 * Pickup object for the Lock scene that runs as a small state machine: appearing, idle, then
 * picked up. Awake builds the three states and enters appearing, which moves to idle after one
 * second. A LockPlayer that touches it in either of the first two states triggers ApplyPowerup.
 * ApplyPowerup switches to picked up, which turns off the collider and physics and destroys the
 * object 0.1 s later. A round reset event destroys it as well, and OnDestroy drops that event
 * subscription.
 */
using System.Collections;
using GalvoNor;
using UnityEngine;

namespace Frantics.Lock
{
    public class LockBasePowerup : FiniteStateMachine, ILockSceneContextInjector
    {
        /// <summary>
        /// Filled by GetComponent on first access, and looked up again whenever the cached value
        /// compares equal to null.
        /// </summary>
        private Collider m_cachedCollider;
        public Collider cachedCollider
        {
            get
            {
                if (m_cachedCollider == null)
                {
                    m_cachedCollider = GetComponent<Collider>();
                }
                return m_cachedCollider;
            }
        }

        public LockSceneContext LockSceneContext { get; set; }

        /// <summary>
        /// State objects are compared by reference in OnTriggerEnter to decide whether a pickup is
        /// still allowed.
        /// </summary>
        protected FSMState m_AppearingState;
        protected FSMState m_IdleState;
        protected FSMState m_PickedUpState;

        [SerializeField] private GameObject m_Visuals;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            // Paired with RemoveListener in OnDestroy, so the subscription lasts only as long as
            // the object.
            KNEvents.Instance.AddListener<Lock_RoundReset>(OnRoundReset);

            m_AppearingState = this.CreateCoroutineState(EBombState.APPEARING, null, OnAppearingEnter, null);
            m_IdleState = this.CreateState(EBombState.IDLE);
            m_PickedUpState = this.CreateCoroutineState(EBombState.PICKED_UP, null, OnPickedUpEnter, null);

            // The object starts in appearing, and a pickup is already accepted there.
            ChangeState(m_AppearingState);
        }

        private IEnumerator OnAppearingEnter(FSMState fromState)
        {
            // After one second the state moves to idle. Both states accept pickups, so only the
            // state value changes.
            yield return new WaitForSeconds(1f);
            ChangeState(m_IdleState);
        }

        private IEnumerator OnPickedUpEnter(FSMState fromState)
        {
            // Turning off the collider and making the body kinematic stops further contacts and
            // physics motion during the 0.1 s before destruction.
            cachedCollider.enabled = false;
            cachedRigidbody.isKinematic = true;
            yield return new WaitForSeconds(0.1f);
            Destroy(cachedGameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Picked up is left out, so a second contact before destruction cannot apply the
            // powerup twice.
            if (CurrentState == m_IdleState || CurrentState == m_AppearingState)
            {
                LockPlayer player = other.gameObject.GetComponent<LockPlayer>();
                if (player != null)
                {
                    ApplyPowerup(player);
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Solid collisions go through the same check, so pickup works whether or not the
            // collider is a trigger.
            OnTriggerEnter(collision.collider);
        }

        private void OnRoundReset(Lock_RoundReset e)
        {
            // Leftover powerups are removed at the start of each round.
            Destroy(cachedGameObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Lock_RoundReset>(OnRoundReset);
        }

        /// <summary>
        /// Overrides call this base first so the state switch happens, then add their effect, as
        /// LockBombCountPowerup does.
        /// </summary>
        protected virtual void ApplyPowerup(LockPlayer player)
        {
            ChangeState(m_PickedUpState);
        }

        /// <summary>
        /// Values serve as the state ids passed to CreateState and CreateCoroutineState.
        /// </summary>
        public enum EBombState
        {
            APPEARING,
            IDLE,
            PICKED_UP
        }
    }
}
