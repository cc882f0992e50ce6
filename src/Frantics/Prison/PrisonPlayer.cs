/*
 * Drives one contestant in the prison round with a small state machine built in Awake, where
 * entering each state swaps animator triggers. The player manager moves it between states on
 * button messages and, once the result is decided, calls TakeCrown. TakeCrown disables the
 * collider and starts one of two timed coroutines. One turns the avatar, pulls it back and hands
 * it two crowns; the other hides the body and shows the splat effect. While holding, the hands
 * attach to the anchor point the manager gives this player's side, and leaving that state clears
 * them.
 */
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;
using DG.Tweening;
using Frantics.UIClient;

namespace Frantics.Prison
{
    public class PrisonPlayer : ServerPlayer, IPrisonSceneContextInjector
    {
        /// <summary>
        /// State ids handed to CreateState in Awake; the manager compares CurrentState against
        /// these members and passes them to ChangeState.
        /// </summary>
        public enum EPlayerState
        {
            IDLE = 3,
            HOLDING_ANVIL = 4,
            WANT_CROWNS = 5,
            RUNNING_WITH_CROWNS = 6,
            WALK_IN = 7
        }

        /// <summary>
        /// Read by OnUpdateHoldingAnvil for the hand anchors and by JumpWithCrowns for the camera;
        /// Awake passes this object to Inject, the call that belongs to the interface this property
        /// implements.
        /// </summary>
        public PrisonSceneContext PrisonSceneContext { get; set; }

        FSMState m_WalkInState;
        FSMState m_IdleState;
        FSMState m_MoveToPositionState;
        FSMState m_HoldingAnvilState;
        FSMState m_WantCrownsState;
        FSMState m_RunningAwayWithCrowns;

        [SerializeField]
        float m_MoveSpeed = 1;
        [SerializeField]
        float m_RotationSpeed = Mathf.PI;

        [SerializeField]
        GameObject m_CrownsInHand;
        [SerializeField]
        GameObject m_SplatEffect;
        /// <summary>
        /// Given the avatar body's shared material in OnPlayerInitialized, so the splat takes the
        /// player's colouring.
        /// </summary>
        [SerializeField]
        MeshRenderer[] m_SplatEffectRenderers; 

        /// <summary>
        /// Disabled in TakeCrown for both outcomes.
        /// </summary>
        Collider m_Collider;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // Starts hidden so that only DoSplat reveals it.
            if (m_SplatEffect != null)
                m_SplatEffect.gameObject.SetActive(false);

			m_IdleState = CreateState(EPlayerState.IDLE, null, OnIdleEnter);
			m_WalkInState = CreateState(EPlayerState.WALK_IN, null, OnWalkInEnter);
            // Holding the anvil is the only state with an exit callback, so leaving it for any
            // other state releases the hands.
            m_HoldingAnvilState = CreateState(EPlayerState.HOLDING_ANVIL, OnUpdateHoldingAnvil, OnEnterHoldingAnvil, OnExitHoldingAnvil);
            m_WantCrownsState = CreateState(EPlayerState.WANT_CROWNS, null, OnEnterWantCrowns);
            m_RunningAwayWithCrowns = CreateState(EPlayerState.RUNNING_WITH_CROWNS, OnUpdateRunningWithCrowns, OnEnterRunningWithCrowns);

            m_CrownsInHand.SetActive(false);
            m_Collider = GetComponent<Collider>();

            // Trigger names are hashed once here so that later Set/ResetAnimationTrigger calls
            // pass ints instead of strings.
            m_AnimatorParamId_WantCrown = Animator.StringToHash("PRISON_wantCrown");
            m_AnimatorParamId_TurnLeft = Animator.StringToHash("PRISON_turnLeft");
            m_AnimatorParamId_TurnRight = Animator.StringToHash("PRISON_turnRight");
            m_AnimatorParamId_Idle = Animator.StringToHash("Light Mid");
            m_AnimatorParamId_TakeCrown = Animator.StringToHash("Take Crown");
            m_AnimatorParamId_Lose = Animator.StringToHash("Lose");
            m_AnimatorParamId_Win = Animator.StringToHash("Win");

        }

        /// <summary>
        /// Reads AvatarView, so it needs the view already set on this player; it then starts the
        /// walk-in state.
        /// </summary>
        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            for (int i=0; i< m_SplatEffectRenderers.Length; i++)
            {
                // Assigning sharedMaterial points every splat renderer at the same material object
                // the body uses, rather than a per-renderer copy.
                m_SplatEffectRenderers[i].sharedMaterial = AvatarView.GetMainBodyRenderer().sharedMaterial;
            }

			ChangeState(m_WalkInState);
		}

        #region States
        #region Idle
        void OnIdleEnter(FSMState fromState)
        {
            // Pending turn and want-crown triggers are cleared first so a queued one cannot fire
            // after the idle trigger.
            ResetAnimationTrigger(m_AnimatorParamId_WantCrown);
            ResetAnimationTrigger(m_AnimatorParamId_TurnLeft);
            ResetAnimationTrigger(m_AnimatorParamId_TurnRight);
            SetAnimationTrigger(m_AnimatorParamId_Idle);
        }
        #endregion Idle
        #region WalkIn
        void OnWalkInEnter(FSMState fromState)
        {
        }
		#endregion WalkIn
		#region HoldingAnvil
		bool m_HasGrabbedAnvil;
        int m_AnimatorParamId_WantCrown;
        int m_AnimatorParamId_TurnLeft;
        int m_AnimatorParamId_TurnRight;
        int m_AnimatorParamId_Idle;
        int m_AnimatorParamId_TakeCrown;
        int m_AnimatorParamId_Lose;
        int m_AnimatorParamId_Win;

        void OnEnterHoldingAnvil(FSMState from)
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_COLLABORATE, AvatarInfo.AvatarID, false);

            D.GameLog("Player "+PlayerID+" entered holding stone state", null);

			// Cleared on each entry so the update re-attaches the hands 0.2 s into every new hold.
			m_HasGrabbedAnvil = false;

			ResetAnimationTrigger(m_AnimatorParamId_WantCrown);
			ResetAnimationTrigger(m_AnimatorParamId_TurnLeft);
			ResetAnimationTrigger(m_AnimatorParamId_TurnRight);
            ResetAnimationTrigger(m_AnimatorParamId_Idle);

            // The left player of the pair turns left; any other player, including one outside the
            // pair, turns right.
            if (((PrisonPlayerManager)SceneContext.PlayerManager).GetLeftPlayer() == this)
            {
                SetAnimationTrigger(m_AnimatorParamId_TurnLeft);
			} else
            {
				SetAnimationTrigger(m_AnimatorParamId_TurnRight);
			}
		}


		void OnUpdateHoldingAnvil()
        {
            // Example: entering at t=0 with frames at 0.1 and 0.25 s, only the 0.25 s frame sets
            // the hand targets, and the flag stops any later frame from setting them again.
            if (!m_HasGrabbedAnvil && stateTime > 0.2f)
            {
                m_HasGrabbedAnvil = true;

                var handPoints = ((PrisonPlayerManager)PrisonSceneContext.PlayerManager).GetPlayerHandPoint(Guid);
                // The manager returns [leftAnchor, null] for the left player and [null,
                // rightAnchor] for the right, so only one hand reaches the anvil; a player outside
                // the pair gets null and the hands stay as they were.
                if (handPoints != null && handPoints.Length == 2)
                {
                    AvatarView.HandOrganizer.SetHandTargets(handPoints[0], handPoints[1]);
                }
            }
        }

        void OnExitHoldingAnvil(FSMState to)
        {
            ReleaseAnvil();
        }
        #endregion HoldingAnvil
        #region WantCrowns
        void OnEnterWantCrowns(FSMState fromState)
        {
			ResetAnimationTrigger(m_AnimatorParamId_TurnLeft);
			ResetAnimationTrigger(m_AnimatorParamId_TurnRight);
			ResetAnimationTrigger(m_AnimatorParamId_Idle);

			SetAnimationTrigger(m_AnimatorParamId_WantCrown);
        }
        #endregion WantCrowns
        #region Jump with Crowns
        /// <summary>
        /// Runs for the player whose TakeCrown(true) was called: it plays the take-crown trigger,
        /// waits, switches to running-with-crowns, then tweens and spawns the crowns.
        /// </summary>
        System.Collections.IEnumerator JumpWithCrowns()
        {
            SetAnimationTrigger(m_AnimatorParamId_TakeCrown);

            yield return new WaitForSeconds(0.53333336f);

            ChangeState(m_RunningAwayWithCrowns);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, false);

            float turnDuration = 0.4f;
            // DOTween calls return at once, so the 2-unit backward move on z and the turn to 180°
            // on y play together over 0.4 s.
            cachedTransform.DOMoveZ(cachedTransform.position.z - 2, turnDuration);
            cachedTransform.DORotate(new Vector3(0, 180, 0), turnDuration);
            PrisonSceneContext.CameraEffectsController.FocusOnTarget(cachedTransform, -1);
            
            yield return new WaitForSeconds(0.1f);

            // Two crowns, matching the WON_2CROWNS state the manager sends this player.
            AvatarView.GiveCrowns(2, false, 1f);
        }   
        
        /// <summary>
        /// The collider is turned off before either coroutine starts; true gives the jump with
        /// crowns, false gives the splat.
        /// </summary>
        public void TakeCrown(bool success)
        {
            m_Collider.enabled = false;
            if (success)
            {
                StartCoroutine(JumpWithCrowns());
            }
            else
            {
                StartCoroutine(DoSplat());
            }
        }

        /// <summary>
        /// After 0.93 s it plays the hurt and squeeze sounds and hides VisualsRoot. The splat is
        /// shown, and m_VisualParent hidden, only when a splat effect is assigned.
        /// </summary>
        System.Collections.IEnumerator DoSplat()
        {
            yield return new WaitForSeconds(0.93f);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID, false);
            AudioHelper.PlayAudio(AudioList.Sounds.PRISON_SQUEEZED);

            VisualsRoot.gameObject.SetActive(false);

            if (m_SplatEffect != null)
            {
                m_SplatEffect.gameObject.SetActive(true);
                m_VisualParent.gameObject.SetActive(false);
            }
        }

        #endregion Jump with Crowns
        #region Running with Crowns
        void OnEnterRunningWithCrowns(FSMState from)
        {
        }

        void OnUpdateRunningWithCrowns()
        {             
        }
        #endregion Running with Crowns
        #endregion
        /// <summary>
        /// Called by the manager only for the holder who lost the crowns.
        /// </summary>
        public void PlayLosingAnim()
        {
            SetAnimationTrigger(m_AnimatorParamId_Lose);
        }

        /// <summary>
        /// Called by the manager for both players when no losing holder was recorded.
        /// </summary>
        public void PlayHappyAnim()
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, false);
            SetAnimationTrigger(m_AnimatorParamId_Win);
        }

        /// <summary>
        /// Typed view of BaseClientState; CreateSyncState below returns this type.
        /// </summary>
        public PrisonClientState ClientState { get { return (PrisonClientState)BaseClientState; } }

        public override BaseClientState CreateSyncState()
        {
            return new PrisonClientState();
        }

        /// <summary>
        /// Null targets free both hands; used on leaving the holding state and by the manager
        /// before result animations.
        /// </summary>
        public void ReleaseAnvil()
        {
            AvatarView.HandOrganizer.SetHandTargets(null, null);
        }
    }
}
