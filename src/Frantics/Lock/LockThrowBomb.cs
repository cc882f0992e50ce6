/*
 * A throwable bomb prop. Until it is thrown, it follows a soft parent each frame and stays
 * kinematic. Throw schedules DelayedThrow, which makes the body dynamic, applies a launch and a
 * spin, and schedules Disable; while thrown, extra downward acceleration is added every frame.
 * Disable rents a real bomb from the pool at the spawn point and then deactivates this object.
 * Show returns it to the held state.
 */
using DG.Tweening;
using Frantics.UI;
using GalvoNor;
using UnityEngine;

namespace Frantics.Lock
{
    [RequireComponent(typeof(Rigidbody))]
    public class LockThrowBomb : BaseGameObject,
        ILockSceneContextInjector
    {
        #region Variables

        //---------------------------------------
        // REFERENCES
        //---------------------------------------
        [SerializeField] private Transform m_SoftParent;
        [SerializeField] private GameObject m_BombToSpawn;
        [SerializeField] private Transform m_BombSpawnPosition;

        //---------------------------------------
        // VARIABLES
        //---------------------------------------
        private bool b_Thrown = false;
        /// <summary>
        /// This is the inverse of the parent's rotation at Awake, so parent rotation times this
        /// offset is identity at Awake and afterwards follows only the parent's later turning. For
        /// example, if the parent is turned 90° about y at Awake, the prop starts unrotated and
        /// turns as the parent turns further.
        /// </summary>
        private Quaternion m_RotationOffset = Quaternion.identity;

        //---------------------------------------
        // TWEAKABLES
        //---------------------------------------
        [SerializeField] private float m_AdditionalGravity = 3f;
        [SerializeField] private float m_ThrownTorque = 8f;
        /// <summary>
        /// DelayedThrow triples this and applies it as a velocity change in world space, so the
        /// default gives a velocity change of (0, 6, -3).
        /// </summary>
        [SerializeField] private Vector3 m_ThrownForce = new Vector3(0, 2f, -1f);
        /// <summary>
        /// Both delays are Invoke delays, in seconds of scaled time.
        /// </summary>
        [SerializeField] private float m_ThrowDelay = 1f;
        [SerializeField] private float m_DisableDelay = 5f;

        #endregion // Variables

        #region Getters/Setters
        public LockSceneContext LockSceneContext { get; set; }
        #endregion // Getters/Setters

        #region Methods
        #region Unity

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
            if (m_SoftParent != null)
            {
                m_RotationOffset = Quaternion.Inverse(m_SoftParent.transform.rotation);
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        [ContextMenu("Show")]
        public void Show()
        {
            gameObject.SetActive(true);
            b_Thrown = false;
            // Kinematic, so physics does not fight the per-frame copying of the parent's pose.
            cachedRigidbody.isKinematic = true;
            if (m_SoftParent != null)
            {
                cachedTransform.position = m_SoftParent.transform.position;
                cachedTransform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
            }
        }

        private void Update()
        {
            if (!b_Thrown)
            {
                // b_Thrown flips only after m_ThrowDelay, so repeated presses within that delay
                // schedule several DelayedThrow calls.
                if(Input.GetKeyDown(KeyCode.T))
                {
                    Throw();
                }

                if (m_SoftParent != null)
                {
                    cachedTransform.position = m_SoftParent.transform.position;
                    cachedTransform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
                }
            }
            else
            {
                cachedRigidbody.AddForce(Vector3.down * m_AdditionalGravity, ForceMode.Acceleration);
            }
        }
        #endregion // Unity

        [ContextMenu("Throw")]
        public void Throw()
        {
            // Invoke looks the method up by its name string, so renaming DelayedThrow or Disable
            // breaks the call without a compile error.
            Invoke("DelayedThrow", m_ThrowDelay);
        }

        private void DelayedThrow()
        {
            b_Thrown = true;
            cachedRigidbody.isKinematic = false;
            cachedRigidbody.AddForce(m_ThrownForce * 3f, ForceMode.VelocityChange);
            // Spins the prop about its local x axis as an immediate change in angular velocity.
            cachedRigidbody.AddRelativeTorque(Vector3.right * m_ThrownTorque, ForceMode.VelocityChange);
            Invoke("Disable", m_DisableDelay);
        }

        private void Disable()
        {
            // The real bomb is spawned before this object is deactivated.
            SpawnRealBomb();
            gameObject.SetActive(false);
        }

        public void SpawnRealBomb()
        {
            LockSceneContext.PoolManager.CreatePoolFromPrefab(m_BombToSpawn, 3);
            // The rented bomb is placed at the spawn point and parented to it.
            LockSceneContext.PoolManager.RentObject(m_BombToSpawn, m_BombSpawnPosition.position, m_BombSpawnPosition.rotation, m_BombSpawnPosition);
        }

        #endregion // Methods
    }

}
