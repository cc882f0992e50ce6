/*
 * Holds a coin on a moving anchor until it is thrown, then lets physics carry it and replaces it
 * with a spawned coin object when it lands. Awake hides the object, and Show reveals it on the
 * anchor. While the coin is unthrown, Update keeps it on the anchor. Throw schedules the launch
 * after a delay; the launched coin gets extra gravity and is hidden again after a further delay.
 * Hitting the ground layer, or falling below the game state's fail-safe height, instantiates the
 * real coin and hides this one.
 */
using UnityEngine;
using GalvoNor;
using DG.Tweening;
using Frantics.Core;

namespace Frantics.Ice
{
    [RequireComponent(typeof(Rigidbody))]
    public class IceThrownCoin : BaseGameObject, IIceSceneContextInjector
    {
        [SerializeField]
        Transform m_SoftParent;

        [SerializeField]
        GameObject m_CointToSpawn;

        bool b_Thrown = false;
        Quaternion m_RotationOffset = Quaternion.identity;

        [SerializeField]
        float m_AdditionalGravity = 3;
        [SerializeField]
        float m_ThrownTorque = 8;
        [SerializeField]
        Vector3 m_ThrownForce = new Vector3(0, 2, -1);
        [SerializeField]
        float m_ThrowDelay = 1;
        [SerializeField]
        float m_DisableDelay = 5;

        public IceSceneContext IceSceneContext { get; set; }
        protected override void Awake()
        {
            base.Awake();

            // Recorded at Awake, so later poses are the anchor's rotation relative to its starting
            // rotation; at the start the coin's rotation is identity.
            m_RotationOffset = Quaternion.Inverse(m_SoftParent.transform.rotation);
            gameObject.SetActive(false);

            this.Inject(gameObject);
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
            // Kinematic while held, so physics does not fight the per-frame pose copy.
            cachedRigidbody.isKinematic = true;

            transform.position = m_SoftParent.transform.position;
            transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
        }

        private void Update()
        {
            if (!b_Thrown)
            {
                if (Input.GetKeyDown(KeyCode.T))
                {
                    Throw();
                }
                transform.position = m_SoftParent.transform.position;
                transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
            }
            else
            {
                cachedRigidbody.AddForce(Vector3.down * m_AdditionalGravity, ForceMode.Acceleration);
            }
            // Checked even before the throw. The spawn disables this object, which stops Update,
            // so only one coin is spawned per fall.
            if ((transform.position.y < IceSceneContext.GameState.FailSafeCoinGroundLevelCheck) && ( IceSceneContext.GameState.FailSafeCoinSpawnPoint) )
            {
                SpawnRealCoin(IceSceneContext.GameState.FailSafeCoinSpawnPoint.transform.position, IceSceneContext.GameState.FailSafeCoinSpawnPoint.rotation);
            }
        }

        private void SpawnRealCoin(Vector3 pos, Quaternion rot)
        {
            Instantiate(m_CointToSpawn, pos, rot);
            Disable();
        }

        [ContextMenu("Throw")]
        public void Throw()
        {
            // Invoked by name, so renaming DelayedThrow breaks the throw without a compile error.
            Invoke("DelayedThrow", m_ThrowDelay);
        }

        private void DelayedThrow()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.ICE_INTRO_THROW_COIN);
            b_Thrown = true;
            cachedTransform.SetParent(null, true);
            cachedRigidbody.isKinematic = false;
            // Scaled by 3 as an instant velocity change; the default force gives (0, 6, -3) units
            // per second.
            cachedRigidbody.AddForce(m_ThrownForce * 3, ForceMode.VelocityChange);
            cachedRigidbody.AddRelativeTorque(Vector3.right * m_ThrownTorque, ForceMode.VelocityChange);
            // Hides the coin later if neither landing check has spawned the real one first.
            Invoke("Disable", m_DisableDelay);
        }

        void Disable()
        {
            gameObject.SetActive(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            if(other.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
            {
                if(IceSceneContext.GameState.FailSafeCoinSpawnPoint)
                {
                    // The spawned coin sits at the centre of the ground collider in x and z, but
                    // at the spawn point's height.
                    Vector3 pos = other.bounds.center;
                    pos.y = IceSceneContext.GameState.FailSafeCoinSpawnPoint.transform.position.y;
                    SpawnRealCoin(pos, IceSceneContext.GameState.FailSafeCoinSpawnPoint.rotation);
                }
            }
        }
    }
}
