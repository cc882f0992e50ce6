/*
 * A coin that follows a soft-parent transform until it is thrown, then flies as a physics body. It
 * is replaced by a spawned real coin prefab once it touches the GameplayGround layer or drops
 * below a fail-safe height. Show resets it to kinematic and snaps it to the parent's pose. Throw,
 * or the T key, schedules DelayedThrow, which releases the coin with force and torque and
 * schedules Disable. The fail-safe height and spawn point come from the injected Final context, so
 * Inject in Awake must run before Update or a trigger uses it.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Final
{
    [RequireComponent(typeof(Rigidbody))]
    public class FinalThrownCoin : BaseGameObject, IFinalSceneContextInjector
    {
        public FinalSceneContext Final { get; set; }

        [SerializeField]
        Transform   m_SoftParent;

        [SerializeField]
        GameObject  m_CointToSpawn;

        /// <summary>
        /// Inverse of the soft parent's rotation at Awake, so parent rotation times this offset is
        /// the rotation the parent has gained since then. For example, a parent at 90° yaw at Awake
        /// and 120° now gives the coin 30° yaw.
        /// </summary>
        Quaternion  m_RotationOffset = Quaternion.identity;

        bool        b_Thrown;

        [SerializeField]
        float       m_AdditionalGravity = 3.0f;

        [SerializeField]
        float       m_ThrownTorque      = 8.0f;

        [SerializeField]
        Vector3     m_ThrownForce       = new Vector3( 0.0f, 2.0f, -1.0f );

        [SerializeField]
        float       m_ThrowDelay        = 1.0f;

        [SerializeField]
        float       m_DisableDelay      = 5.0f;

        protected override void Awake()
        {
            base.Awake();
            m_RotationOffset = Quaternion.Inverse( m_SoftParent.transform.rotation );
            // The coin starts hidden, and Show is what activates it.
            this.gameObject.SetActive( false );
            this.Inject( this.gameObject );
        }

        protected override void Start()
        {
            base.Start();
        }

        // ========================================================================

        [ContextMenu( "Show" )]
        public void Show()
        {
            this.gameObject.SetActive( true );
            this.b_Thrown = false;
            // Kinematic, so Update can set the pose directly from the soft parent without physics
            // acting on it.
            this.cachedRigidbody.isKinematic = true;
            this.transform.position = m_SoftParent.transform.position;
            this.transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
        }

        private void Update()
        {
            if( !this.b_Thrown )
            {
                if( Input.GetKeyDown( KeyCode.T ) )
                {
                    this.Throw();
                }

                // Until DelayedThrow sets b_Thrown, the coin keeps tracking the parent every
                // frame, including during the m_ThrowDelay wait.
                this.transform.position = m_SoftParent.transform.position;
                this.transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
            }
            else
            {
                // Extra downward acceleration added on top of Rigidbody gravity;
                // ForceMode.Acceleration makes it independent of mass.
                this.cachedRigidbody.AddForce( Vector3.down * m_AdditionalGravity, ForceMode.Acceleration );
            }

            // The fail-safe check runs whether or not the coin has been thrown; spawning the real
            // coin deactivates this object, which stops further Update calls.
            if( this.transform.position.y < this.Final.SpecificGameState.FailSafeCoinGroundLevelCheck )
            {
                this.SpawnRealCoin( this.Final.SpecificGameState.FailSafeCoinSpawnPoint.transform.position, this.Final.SpecificGameState.FailSafeCoinSpawnPoint.rotation );
            }
        }

        // ========================================================================

        void SpawnRealCoin( Vector3 pos, Quaternion rot )
        {
            AudioHelper.PlayAudio( AudioList.Sounds.ICE_INTRO_COIN_LANDED );
            Instantiate( m_CointToSpawn, pos, rot );
            this.Disable();
        }

        [ContextMenu( "Throw" )]
        public void Throw()
        {
            this.Invoke( "DelayedThrow", m_ThrowDelay );
        }

        void DelayedThrow()
        {
            this.b_Thrown = true;
            // Detached so the old parent's movement no longer carries the coin.
            this.cachedTransform.SetParent( null );
            this.cachedRigidbody.isKinematic = false;
            // Scaled by 3 and applied as an instant velocity change that ignores mass, so the
            // default (0, 2, -1) gives a velocity of (0, 6, -3).
            this.cachedRigidbody.AddForce( m_ThrownForce * 3.0f, ForceMode.VelocityChange );
            // Angular velocity about the coin's own X axis, so it flips end over end; by default
            // this adds 8 rad/s.
            this.cachedRigidbody.AddRelativeTorque( Vector3.right * m_ThrownTorque, ForceMode.VelocityChange );

            // If nothing has deactivated the coin within m_DisableDelay seconds of release, it is
            // hidden without spawning a real coin.
            this.Invoke( "Disable", m_DisableDelay );
        }

        void Disable()
        {
            this.gameObject.SetActive( false );
        }

        private void OnTriggerEnter( Collider other )
        {
            if( other.gameObject.layer == LayerMask.NameToLayer( "GameplayGround" ) )
            {
                // The real coin's X and Z come from the centre of the ground collider's bounds,
                // not from the contact point; its height and rotation come from the fail-safe
                // spawn point.
                Vector3 groundPos = other.bounds.center;
                groundPos.y = this.Final.SpecificGameState.FailSafeCoinSpawnPoint.transform.position.y;
                this.SpawnRealCoin( groundPos, this.Final.SpecificGameState.FailSafeCoinSpawnPoint.rotation );
            }
        }
    }
}
