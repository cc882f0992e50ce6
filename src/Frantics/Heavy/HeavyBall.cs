/*
 * Handles a Heavy ball's physics side effects. A looping roll sound follows the ball's speed while
 * it is over gameplay ground, ground and wall contacts play impact sounds, and the last
 * HeavyPlayer to touch the ball is tracked and can be shown by tinting the ball in that player's
 * colour. ResetBall teleports the ball with zero motion, resets any chained ball two units above
 * it in turn, clears the last player and re-arms the one-shot ground drop sound.
 */
using GalvoNor;
using GalvoNor.Audio;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyBall : GalvoNor.BaseGameObject, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        private HeavyBall                                   m_ChainedBall;
        private HeavyPlayer                                 m_LastPlayerToInfluence; // WHO DUNNIT?!
        private AudioClipHandle                             m_RollingBallAudioSource;
        private HeavySetRenderersPlayerColor                m_PlayerColorRenderers;
        private bool                                        m_ShouldPlayImpactSound;
        private List<Color>                                 m_SpikeColors = new List<Color>();

        [SerializeField]
        private float                                       m_SpeedAtMaxVol = 3f;
        private Collider[]                                  m_CollidersInMagnetRange = new Collider[100];
        [SerializeField]
        private AnimationCurve                              m_SpeedToVolumeCurve = new AnimationCurve();
        [SerializeField]
        private float                                       m_RaycastDistance = 2f;

        protected override void Awake()
        {
            base.Awake();
            this.Inject                 ( gameObject );
            m_PlayerColorRenderers      = cachedGameObject.GetComponent<HeavySetRenderersPlayerColor>();
            // The ball starts kinematic, so physics does not move it until something turns that
            // off.
            cachedRigidbody.isKinematic = true;

            // The roll loop starts at zero volume and keeps playing for the ball's whole life;
            // Update only changes its volume.
            m_RollingBallAudioSource            = AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_BALL_ROLL_LOOP );
            m_RollingBallAudioSource.Volume     = 0;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_RollingBallAudioSource = AudioClipHandle.ReleaseHandle( m_RollingBallAudioSource );
        }

        private void Update()
        {
            RaycastHit hit;
            
            // The mask has only the GameplayGround layer bit set, so only ground on that layer
            // within m_RaycastDistance below keeps the roll sound audible. In the air or over
            // other surfaces the sound is silenced.
            if ( Physics.Raycast( cachedTransform.position, Vector3.down, out hit, m_RaycastDistance, (1<<LayerMask.NameToLayer("GameplayGround"))))
            {
                // Speed in units per second goes through the curve, so the curve's shape alone
                // sets how volume responds to speed.
                m_RollingBallAudioSource.Volume = m_SpeedToVolumeCurve.Evaluate(cachedRigidbody.velocity.magnitude);
            }
            else
            {
                m_RollingBallAudioSource.Volume = 0;
            }       
        }

        public void ResetBall( Vector3 position, Quaternion rotation )
        {
            // Setting both the Rigidbody target and the transform places the ball right away
            // rather than at the next physics step. Clearing both velocities stops any leftover
            // roll or spin.
            cachedRigidbody.MovePosition               ( position );
            cachedRigidbody.MoveRotation               ( rotation );
            cachedTransform.position                   = position;
            cachedTransform.rotation                   = rotation;
            cachedRigidbody.velocity                   = Vector3.zero;
            cachedRigidbody.angularVelocity            = Vector3.zero;

            if ( m_ChainedBall != null )
            {
                // Chained balls are reset recursively, each one placed 2 units above the one
                // before it with the same rotation.
                m_ChainedBall.ResetBall( cachedTransform.position + Vector3.up * 2, rotation );
            }

            SetLastPlayerWhoInfluencedBall( null );

            // The drop sound plays on the first Ground contact after a reset and then stays silent
            // until the next reset.
            m_ShouldPlayImpactSound = true;
        }

        public void OnCollisionEnter( Collision collision )
        {
            var player = collision.gameObject.GetComponent<HeavyPlayer>();
            if ( player != null )
            {
                SetLastPlayerWhoInfluencedBall( player );
            }

            if ( collision.gameObject.CompareTag( "Ground" ) && m_ShouldPlayImpactSound )
            {
                AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_BALLDROPS );
                m_ShouldPlayImpactSound = false;
            }

            if ( collision.gameObject.CompareTag( "Wall" ) )
            {
                // Only wall hits whose relative speed is above the rule's threshold play a sound,
                // so gentle grazes stay quiet.
                if ( collision.relativeVelocity.magnitude > HeavyRules.Instance.BallWallAudioImpactForceThreshold )
                {
                    AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_BALLHITWALL );
                }
            }
        }

        public void SetChainedBall( HeavyBall chainedBall )
        {
            m_ChainedBall = chainedBall;
        }

        public HeavyPlayer GetLastPlayerWhoInfluencedBall()
        {
            return m_LastPlayerToInfluence;
        }

        public void SetLastPlayerWhoInfluencedBall( HeavyPlayer player )
        {
            m_LastPlayerToInfluence = player;

            // The player reference is stored either way, but tinting is skipped when the object
            // has no colour component or the rule is off. A null player restores white.
            if ( m_PlayerColorRenderers != null && HeavyRules.Instance.ColorBallWhenInfluencedByPlayer )
            {
                if ( m_LastPlayerToInfluence != null )
                {
                    m_PlayerColorRenderers.SetColor( m_LastPlayerToInfluence );
                }
                else
                {
                    m_PlayerColorRenderers.SetColor( Color.white );
                }
            }
        }
    }
}
