/*
 * Each frame, while its owning pointy-finger player is free-moving or idle and not incapacitated,
 * aims a rotating part at the nearest other player who is not invulnerable. When that player is
 * within ThrustFingerRange and the cooldown has passed, it shoves them with an impulse along the
 * aim direction, fires the Punch trigger and plays a bumper sound. The owner and Animator are
 * looked up in OnEnable, and the player list comes from the context injected in Awake.
 */
using GalvoNor;
using UnityEngine;


namespace Frantics.Final
{
    public class FinalThrusterFoamFinger : BaseGameObject, IFinalSceneContextInjector
    {
        [SerializeField]
        Transform               m_RotatingPart;

        /// <summary>
        /// Time.time of the last shove; it starts at 0, so the first shove can only happen once
        /// Time.time exceeds the cooldown.
        /// </summary>
        float                   m_LastImpulseTimeStamp;
        Animator                m_Animator;
        FP_Rocket_PointyFinger  m_Owner;
        
        public FinalSceneContext Final { get; set; }
        protected override void OnEnable()
        {
            base.OnEnable();
            this.m_Animator = this.GetComponent<Animator>();
            // Searched upward from this object; if no owner is found, Update does nothing.
            this.m_Owner = this.GetComponentInParent<FP_Rocket_PointyFinger>();
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject( this.gameObject );
        }

        // ===============================================================


        private void Update()
        {
            if( this.m_Owner != null )
            {
                if( this.m_Owner.IsInState( FinalPlayer.EPlayerState.FREE_MOVING) ||
                    this.m_Owner.IsInState( FinalPlayer.EPlayerState.IDLE ) )
                {
                    if( !this.m_Owner.IsIncapacitated )
                    {
                        // Linear search for the closest candidate by squared distance, which
                        // avoids square roots; the strict comparison keeps the earlier player in
                        // list order on ties.
                        float minDistanceTargetPlayerSqr = float.MaxValue;
                        FinalPlayer targetPlayerToPoint = null;
                        for( int i = 0; i < this.Final.PlayerManager.PlayerCount; ++i )
                        {
                            FinalPlayer player = ( FinalPlayer )this.Final.PlayerManager.Players[ i ];
                            if( this.m_Owner != player )
                            {
                                // Invulnerable players are skipped entirely, so the finger may aim
                                // at and push a farther player instead.
                                if( player.IsInvulnerable )
                                    continue;

                                float currentPlayerDistanceSqr = ( this.cachedTransform.position - player.cachedTransform.position ).sqrMagnitude;
                                if( currentPlayerDistanceSqr < minDistanceTargetPlayerSqr )
                                {
                                    minDistanceTargetPlayerSqr = currentPlayerDistanceSqr;
                                    targetPlayerToPoint = player;
                                }
                            }
                        }

                        if( targetPlayerToPoint != null )
                        {
                            Vector3 targetPlayerPosition = targetPlayerToPoint.cachedTransform.position;

                            // The part's local up axis is the pointing direction, and the same
                            // vector is the push direction below.
                            this.m_RotatingPart.up = ( targetPlayerPosition - this.cachedTransform.position ).normalized;

                            Vector3 delta = targetPlayerToPoint.cachedTransform.position - this.cachedTransform.position;

                            float thrustRange = FinalRules.Instance.ThrustFingerRange;
                            float thrustRange_sqr = thrustRange * thrustRange;
                            // Range is compared as squares: a range of 4 gives 16, so a player at
                            // distance 3 (9) qualifies and one at 5 (25) does not. The cooldown
                            // must be strictly exceeded.
                            if( delta.sqrMagnitude < thrustRange_sqr &&
                                Time.time - this.m_LastImpulseTimeStamp > FinalRules.Instance.ThrustFingerCooldown )
                            {
                                this.m_LastImpulseTimeStamp = Time.time;
                                // An impulse, so the velocity the target gains is
                                // ThrustFingerForce divided by its mass.
                                targetPlayerToPoint.cachedRigidbody.AddForce( this.m_RotatingPart.up * FinalRules.Instance.ThrustFingerForce, ForceMode.Impulse );

                                this.m_Animator.SetTrigger( "Punch" );
                                AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_BUMPER_TRIGGER );
                            }
                        }
                    }
                }
            }
        }
    }
}
