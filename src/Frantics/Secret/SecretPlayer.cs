/*
 * Drives one player avatar in the Secret scene through a small state machine: idle, moving to a
 * new position, walking while attached to a target, confused, and taking a call.
 * SetMoveToTransform starts a move. The per-frame update then steps toward the target until it is
 * within the threshold or has passed it on the x axis. NewPositionReached snaps the player onto
 * the target and switches to walk, which keeps the player parented to the target until another
 * state is entered. Entering idle turns camera tracking off and taking a call turns it on; the
 * scene context is looked up in Awake before the states are created.
 */
using System;
using GalvoNor;
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Secret
{
    public partial class SecretPlayer : ServerPlayer, ISecretSceneContextInjector
    {
        public enum EPlayerState
        {
            IDLE = 3,
            WALK,
            MOVE_TO_NEW_POSITION,
            CONFUSED,
            TAKING_CALL,
        }

        /// <summary>
        /// Set by Inject in Awake; it stays null, with a warning logged, when no SecretSceneContext
        /// is found on this object or a parent.
        /// </summary>
        public SecretSceneContext SecretSceneContext { get; set; }

        // FSM states
        private FSMState m_IdleState;
        private FSMState m_WalkState;
        private FSMState m_MoveToNewPositionState;
        private FSMState m_ConfusedState;
        private FSMState m_TakingCallState;

        private Transform m_TargetTransform;

        [SerializeField, Tooltip( "The point that other players will look at, if this player receives a phone call from the fox." )]
        private Transform m_CallingLookAtPoint;

        [SerializeField]
        private float m_NewPositionReachedThreshold = 0.05f;

        [SerializeField]
        private float m_MaxMoveToSpeed = 3f;

        [SerializeField]
        private float m_MinMoveToSpeed = 1.5f;

        protected override void Awake()
        {
            base.Awake();

            this.Inject( gameObject );

            // Only walk and move-to-new-position have update callbacks; the other states do all
            // their work on entry.
            m_IdleState = CreateState( EPlayerState.IDLE, null, OnIdleEnter );
            m_WalkState = CreateState( EPlayerState.WALK, OnUpdateWalk, OnEnterWalk, OnExitWalk );
            m_MoveToNewPositionState = CreateState( EPlayerState.MOVE_TO_NEW_POSITION, OnUpdateMoveToNewPosition, OnEnterMoveToNewPosition );
            m_ConfusedState = CreateState( EPlayerState.CONFUSED, null, OnConfusedEnter );
            m_TakingCallState = CreateState( EPlayerState.TAKING_CALL, null, OnTakingCallEnter );
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // Button event listener
            SceneContext.PlayerManager.AddListenerForButtonDown( Guid, OnPlayerButtonDownEvent );
        }

        private void OnIdleEnter( FSMState fromState )
        {
            D.GameLog( "OnIdleEnter - fromState: " + ( fromState != null ? fromState.name.ToString() : "NULL" ) + ", Player " + PlayerID, null );

            // A random CycleOffset in 0–1 stops several idle players from animating in lockstep.
            SetAnimationParameter( "CycleOffset", UnityEngine.Random.Range( 0f, 1f ) );
            PlayRandomIdleAnimation();

            m_CameraTrackedObject.UntrackMe();
        }

        private void OnEnterMoveToNewPosition( FSMState from )
        {
            D.GameLog( "Player " + PlayerID + " move to new position.", null );
        }

        private void OnUpdateMoveToNewPosition()
        {
            var direction = m_TargetTransform.position - transform.position;

            // Movement only runs along +x, since SetMoveToTransform turns the player to face
            // right, so a negative x distance means the last step overshot. Example with threshold
            // 0.05, dt 0.05 and 0.06 left: the step is clamped up to 1.5 × 0.05 = 0.075 and passes
            // the target, so the next frame sees direction.x < 0 and snaps.
            if( direction.x < 0 || direction.magnitude < m_NewPositionReachedThreshold )
            {
                NewPositionReached();
            }
            else
            {
                // Speed equals the remaining distance per second, clamped to [m_MinMoveToSpeed,
                // m_MaxMoveToSpeed]. With the defaults, 10 units away moves at 3/s, 2 units at 2/s
                // and 0.5 units at 1.5/s.
                transform.position += direction.normalized * Mathf.Clamp( direction.magnitude * Time.deltaTime, m_MinMoveToSpeed * Time.deltaTime, m_MaxMoveToSpeed * Time.deltaTime );
            }

        }

        private void OnEnterWalk( FSMState fromState )
        {
            D.GameLog( "OnEnterWalk - fromState: " + ( fromState != null ? fromState.name.ToString() : "NULL" ) + ", Player " + PlayerID, null );

            // Parenting makes the player ride along with the target as it moves; OnExitWalk
            // detaches it on any transition out of walk.
            transform.position = m_TargetTransform.position;
            transform.SetParent( m_TargetTransform );
        }

        private void OnUpdateWalk()
        {

        }

        private void OnExitWalk( FSMState to )
        {
            transform.SetParent( null );
        }

        private void OnConfusedEnter( FSMState fromState )
        {
            D.GameLog( "OnConfusedEnter - fromState: " + ( fromState != null ? fromState.name.ToString() : "NULL" ) + ", Player " + PlayerID, null );

            SetAnimationParameter( "CycleOffset", UnityEngine.Random.Range( 0f, 1f ) );
            SetAnimationTrigger( "Confused" );
        }

        private void OnTakingCallEnter( FSMState fromState )
        {
            D.GameLog( "OnTakingCallEnter - fromState: " + ( fromState != null ? fromState.name.ToString() : "NULL" ) + ", Player " + PlayerID, null );

            SetAnimationTrigger( "ReceivingCall" );

            m_CameraTrackedObject.TrackMe();
        }

        /// <summary>
        /// The target must stay valid until NewPositionReached, because it is read every frame and
        /// again on arrival.
        /// </summary>
        public void SetMoveToTransform( Transform target )
        {
            m_TargetTransform = target;
            transform.rotation = Quaternion.LookRotation( Vector3.right, Vector3.up );
            ChangeState( m_MoveToNewPositionState );
        }

        private void NewPositionReached()
        {
            // Snapping removes whatever gap the threshold left or overshoot the x check caught.
            transform.position = m_TargetTransform.position;
            ChangeState( m_WalkState );
        }

        #region GetSet

        public Transform GetCallingLookAtPoint()
        {
            return m_CallingLookAtPoint;
        }

        public void PlayRandomIdleAnimation()
        {
            float rnd = UnityEngine.Random.value;

            // Each idle variant has an even 50% chance.
            if( rnd < 0.5f )
            {
                SetAnimationTrigger( "Waiting Idle A" );
            }
            else
            {
                SetAnimationTrigger( "Waiting Idle B" );
            }
        }

        #endregion

        /// <summary>
        /// The cast holds only while BaseClientState is the SecretClientState that CreateSyncState
        /// builds.
        /// </summary>
        public SecretClientState ClientState { get { return (SecretClientState) BaseClientState; } }

        public override Frantics.UIClient.BaseClientState CreateSyncState()
        {
            return new SecretClientState();
        }
    }
}
