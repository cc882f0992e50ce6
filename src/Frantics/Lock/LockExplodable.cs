/*
 * Destructible scene object with two FSM states. It starts UNEXPLODED, and Explode switches it to
 * a coroutine state that hides the visuals, plays the explosion particles to completion, may spawn
 * a powerup and then destroys the object. A Collider is required on the same object, and GetSize
 * returns the serialized size.
 */
using UnityEngine;
using System.Collections;
using GalvoNor;

namespace Frantics.Lock
{

    [RequireComponent(typeof(Collider))]
    public class LockExplodable : FiniteStateMachine, ILockSceneContextInjector
    {
        public enum EBombState
        {
            UNEXPLODED,
            EXPLODING,
        }

        private Collider m_cachedCollider;
        public Collider cachedCollider { get { if (m_cachedCollider == null) { m_cachedCollider = GetComponent<Collider>(); } return m_cachedCollider; } }

        private FSMState m_UnexplodedState;
        private FSMState m_ExplodingState;

        [SerializeField]
        private GameObject m_Visuals;
        [SerializeField]
        private ParticleSystem m_ExplosionParticles;

        [SerializeField]
        [Tooltip("How big is the chance that this object will spawn a pickup when it gets exploded. 0 means never and 1 means always.")]
        private float m_ChanceOfSpawningPickup;
        [Tooltip("The list of possible powerups to spawn when the object explodes.")]
        [SerializeField]
        private LockBasePowerup[] m_PossiblePowerups;

        [Tooltip("The size of the object when it's considered for explosion with a bomb.")]
        [SerializeField]
        private float m_Size = 0.5f;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            m_UnexplodedState = CreateState(EBombState.UNEXPLODED);
            m_ExplodingState = CreateCoroutineState(EBombState.EXPLODING, null, OnExplodingEnter);

            ChangeState(m_UnexplodedState);
        }

        /// <summary>
        /// Without explosion particles the visuals stay active, and the powerup roll and
        /// destruction follow without waiting.
        /// </summary>
        private IEnumerator OnExplodingEnter(FSMState fromState)
        {
            if (m_ExplosionParticles != null)
            {
                if (m_Visuals != null)
                {
                    m_Visuals.SetActive(false);
                }

                m_ExplosionParticles.Play(true);

                // Polls at the end of each frame until the particles stop, so destruction waits
                // for the effect.
                while (m_ExplosionParticles.isPlaying)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Example: a chance of 0.25 spawns a powerup about one time in four; an empty powerup
            // list never spawns one.
            if(Random.value < m_ChanceOfSpawningPickup && m_PossiblePowerups.Length > 0)
            {
                var index = Random.Range(0, m_PossiblePowerups.Length);
                // Created under the same parent and moved to this object's position before the
                // object is destroyed.
                var powerup = Instantiate(m_PossiblePowerups[index], cachedTransform.parent);
                powerup.cachedTransform.position = cachedTransform.position;
            }

            Destroy(cachedGameObject);
        }


        public void Explode()
        {
            ChangeState(m_ExplodingState);
        }

        public float GetSize()
        {
            return m_Size;
        }
    }
}
