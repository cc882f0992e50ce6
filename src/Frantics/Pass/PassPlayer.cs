/*
 * Server-side player for this game: a ServerPlayer with its own state machine for passing the
 * bomb, losing, waiting for results and winning. PassBomb starts a throw: it stops coin spawning
 * and, after ThrowDelay, hands the thrower and the target to the bomb's Throw. CatchBomb schedules
 * a coroutine that switches the client to its action-button UI and vibrates the device. The LOSE,
 * WAIT_FOR_RESULT and WINNING entries each stop any pending throw or catch coroutine first. During
 * the results, PassGameState calls StartSplatFall on losers to drop them onto FallPosition and
 * swap their visuals for a splat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;
using DG.Tweening;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using LansaRex;
using UnityDBG;
using Frantics.Core;

namespace Frantics.Pass
{
    public class PassPlayer : ServerPlayer, IPassSceneContextInjector
    {
        #region "Enumerators"
        /// <summary>
        /// The explicit 3 makes these values 3 to 6 in declaration order.
        /// </summary>
        public enum EPlayerState : int
        {
            PASSING_BOMB = 3,
            LOSE,
            WAIT_FOR_RESULT,
            WINNING
        }
        #endregion

        #region "Scenecontext"
        public PassServerSceneContext PassSceneContext { get; set; }
        #endregion

        #region "Properties"
        /// <summary>
        /// The cast throws unless BaseClientState holds a PassClientState, which is the type
        /// CreateSyncState returns.
        /// </summary>
        public PassClientState ClientState { get { return (PassClientState)BaseClientState; } }

        public override BaseClientState CreateSyncState()
        {
            return new PassClientState();
        }
        public bool IsThrowing { get { return m_StartedThrowBomb; } set { m_StartedThrowBomb = value; } }

        /// <summary>
        /// Adds the rule's hand offset in world space, with no rotation applied to it.
        /// </summary>
        public Vector3 OffsetPosition { get { return transform.position + PassRules.Instance.HandOffset; } }

        /// <summary>
        /// Assigned in OnPlayerInitialized, so it is null before then.
        /// </summary>
        public Transform Socket { get { return m_Socket; } }
        #endregion

        #region "Variables"
        [SerializeField] private GameObject m_SplatEffect;
        [SerializeField] private MeshRenderer[] m_SplatEffectRenderers;
        [SerializeField] private Vector3 m_PlayersFacingCameraRotation = new Vector3(0f, 180f, 0f);
        [SerializeField] private float m_PlayersRotationSpeed = 30f;
        [SerializeField] private float m_SplatXOffset = 2f;

        private PassCoinUI m_CoinCounter;
        private bool m_IsHoldingBomb;
        private bool m_StartedThrowBomb;
        private PassBomb m_Bomb;
        private PassPlayer m_TargetPlayer;
        private Coroutine m_ThrowRoutine;
        private Coroutine m_CatchRoutine;
        private Transform m_Socket;
        #endregion

        #region "MonoBehaviour"
        protected override void Awake()
        {
            base.Awake();

            IPassSceneContextInjectorExtensions.Inject(this, gameObject);

            // Cached straight after injection, so the bomb must already be in the scene context
            // during Awake.
            m_Bomb = PassSceneContext.PassBomb;

            // The splat stays hidden until HitGround shows it.
            if (m_SplatEffect != null)
            {
                m_SplatEffect.SetActive(false);
            }

            // PASSING_BOMB is a plain state with a per-frame update, while the other three are
            // coroutine states run on entry.
            CreateState(EPlayerState.PASSING_BOMB, OnPassBombUpdate, OnPassBombEnter);
            CreateCoroutineState(EPlayerState.LOSE, null, OnLoseEnter);
            CreateCoroutineState(EPlayerState.WAIT_FOR_RESULT, null, OnWaitEnter);
            CreateCoroutineState(EPlayerState.WINNING, null, OnWinEnter);
		}

        #endregion

        #region "ServerPlayer Overrides"
        public override void Reset()
        {
            base.Reset();
            // After a reset the player faces +x.
            transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            for (int i = 0; i < m_SplatEffectRenderers.Length; ++i)
            {
                // sharedMaterial assigns the body's own material asset, so the splat takes the
                // player's look.
                m_SplatEffectRenderers[i].sharedMaterial = AvatarView.GetMainBodyRenderer().sharedMaterial;
            }

            m_Socket = transform.FindRecursive(PassRules.Instance.SocketName);
            // Button-down presses from this player's Guid are routed to OnPlayerButtonDownEvent.
            SceneContext.PlayerManager.AddListenerForButtonDown(Guid, OnPlayerButtonDownEvent);
        }

        private void OnPlayerButtonDownEvent(byte ButtonID)
        {
        }
        #endregion

        #region "GameStateBase Overrides"

        void OnPassBombEnter(FSMState fromState)
        {

        }
        void OnPassBombUpdate()
        {
        }

        IEnumerator OnLoseEnter(FSMState fromState)
        {
            // Stopping both routines keeps a pending throw from reaching m_Bomb.Throw and a
            // pending catch from switching the client UI.
            if (m_ThrowRoutine != null)
            {
                StopCoroutine(m_ThrowRoutine);
            }

            if (m_CatchRoutine != null)
            {
                StopCoroutine(m_CatchRoutine);
            }

            BaseClientState.UIState = UIClientStates.LOSE_GAME;

            AvatarView.Animator.SetTrigger("Falling");

            // Jumps to 10 units above FallPosition with jump power 5 and one jump over 3.4 s, and
            // the coroutine waits for the tween to finish.
            yield return cachedTransform.DOJump(PassSceneContext.FallPosition.position + Vector3.up * 10, 5, 1, 3.4f).WaitForCompletion();

            // Yielding the tween object itself resumes after one frame, not at the end of the
            // tween, while the scale to 0 runs on for 1 s.
            yield return m_VisualParent.transform.DOScale(0, 1);
        }

        IEnumerator OnWaitEnter(FSMState fromState)
        {
            if (m_ThrowRoutine != null)
            {
                StopCoroutine(m_ThrowRoutine);
            }

            if (m_CatchRoutine != null)
            {
                StopCoroutine(m_CatchRoutine);
            }

            BaseClientState.UIState = UIClientStates.WIN_GAME;

            SetAnimationTrigger("Idle");
            // The turn runs in parallel with the delay below.
            StartCoroutine(TurnToFaceCamera());

            // Uses the same DelayBeforeCelebration rule as PassGameState's results before
            // switching to WINNING.
            yield return new WaitForSeconds(PassSceneContext.PassRules.DelayBeforeCelebration);
            ChangeState(EPlayerState.WINNING);
        }

        IEnumerator TurnToFaceCamera()
        {
            Quaternion targetRotation = Quaternion.Euler(m_PlayersFacingCameraRotation);
            bool rotationReached = false;
            while (!rotationReached)
            {
                rotationReached = true;
                // Each frame closes a fraction deltaTime × speed of the remaining angle. At 60 fps
                // and speed 30 that fraction is 0.5, so a 180° gap halves each frame and falls
                // under 1° after 8 frames. Slerp clamps any fraction above 1 to the target.
                cachedTransform.localRotation = Quaternion.Slerp(cachedTransform.localRotation,
                                                                 targetRotation,
                                                                 Time.deltaTime * m_PlayersRotationSpeed);

                // The loop ends once the rotation is within 1°, leaving that last small gap
                // unclosed.
                if(Quaternion.Angle(cachedTransform.localRotation, targetRotation) > 1.0f)
                {
                    rotationReached = false;
                }

                yield return null;
            }

            yield break;
        }

        IEnumerator OnWinEnter(FSMState fromState)
        {
            if (m_ThrowRoutine != null)
            {
                StopCoroutine(m_ThrowRoutine);
            }

            if (m_CatchRoutine != null)
            {
                StopCoroutine(m_CatchRoutine);
            }

            yield return new WaitForSeconds(0.2f);
            SetAnimationTrigger("Celebration");

            yield break;
        }
        #endregion

        #region "Public Methods"
        public void StartSplatFall(int offsetIdx)
        {
            // Physics constraints are cleared and velocity zeroed before the player is teleported
            // above FallPosition.
            AvatarView.Animator.SetTrigger("Falling");
            AvatarView.RemoveAllCrowns();
            cachedRigidbody.constraints = RigidbodyConstraints.None;
            cachedRigidbody.velocity = Vector3.zero;
            // Example: offsetIdx 2 with the default m_SplatXOffset of 2 starts the player at
            // FallPosition + (4, 12, 0), and the jump below lands it at FallPosition + (4, 0, 0).
            cachedTransform.position = PassSceneContext.FallPosition.position + new Vector3(offsetIdx * m_SplatXOffset, 12, 0);

            StartCoroutine(AnimateSplateFalling(offsetIdx));
        }

        IEnumerator AnimateSplateFalling(int offsetIdx)
        {
            // Yielding the tween resumes after one frame, so the jump begins while the scale back
            // to 1 is still running.
            yield return m_VisualParent.transform.DOScale(1, 1);

            cachedTransform.DOJump(PassSceneContext.FallPosition.position + Vector3.right * offsetIdx * m_SplatXOffset, 10, 1, PassRules.Instance.PlayerFallDuration);

            // The Hit Ground trigger fires 0.55 s before the jump ends, and HitGround runs 0.5 s
            // after that, which is 0.05 s before the jump's end.
            yield return new WaitForSeconds(PassRules.Instance.PlayerFallDuration - 0.55f);

            AvatarView.Animator.SetTrigger("Hit Ground");

            yield return new WaitForSeconds(0.5f);
            HitGround();
        }

        void HitGround()
        {
            // A kinematic body keeps physics from moving the player after landing.
            cachedRigidbody.isKinematic = true;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT_GROUND);

            // Without a splat effect the avatar stays visible.
            if (m_SplatEffect != null)
            {
                m_SplatEffect.gameObject.SetActive(true);
                m_VisualParent.gameObject.SetActive(false);
            }
        }

        public void InitCoinCounter(PassCoinUI coinCounter)
        {
            m_CoinCounter = coinCounter;
        }

        public void EnableCoinCounter(bool enable)
        {
            // Does nothing until InitCoinCounter has supplied a counter.
            if (m_CoinCounter != null)
            {
                m_CoinCounter.gameObject.SetActive(enable);
            }
        }

        public override void PickedUpCoin()
        {
            base.PickedUpCoin();
            // Unity's bool conversion also treats a destroyed counter as absent.
            if (m_CoinCounter)
            {
                m_CoinCounter.AddCoin();
            }
        }
        #endregion

        #region "Bomb"
        public void PassBomb(PassPlayer target)
        {
            // IsThrowing reads this flag.
            m_StartedThrowBomb = true;
            m_TargetPlayer = target;
            SetAnimationTrigger("Throw");
            // Coins stop spawning while the bomb is in the air, but coins already spawned stay.
            PassSceneContext.CoinSpawner.StopSpawning(false);
            // The handle is kept so that the LOSE, WAIT_FOR_RESULT and WINNING entries can cancel
            // the throw before ThrowDelay elapses.
            m_ThrowRoutine = StartCoroutine(ThrowBombToPlayer());

            AudioHelper.PlayAudio(AudioList.Sounds.PASS_BOMB_THROW);
        }

        public void CatchBombAnimation()
        {
            SetAnimationTrigger("Catch");
        }

        public void CatchBomb()
        {
            m_CatchRoutine = StartCoroutine(CatchBombFromPlayer());
        }

        IEnumerator CatchBombFromPlayer()
        {
            yield return new WaitForSeconds(0.2f);

            // After a 0.2 s delay, this client is switched to its action-button UI.
            PassSceneContext.PlayerManager.UpdateClientState(PlayerData.Guid, UIClientStates.ACTION_BUTTON);
            // Sent to this player only, on the reliable channel, as a short vibration with a null
            // pattern.
            PassSceneContext.LevelNetworking.SendToClient(new VibrateMessage() { Pattern = null, Duration = Vibration.EVibrationDurations.SHORT }, PlayerData.Guid, NetworkSender.Channel.Reliable);
        }

        IEnumerator ThrowBombToPlayer()
        {
            yield return new WaitForSeconds(PassSceneContext.PassRules.ThrowDelay);

            if (m_Bomb != null)
            {
                // Throw receives this player and the target stored by PassBomb.
                m_Bomb.Throw(this, m_TargetPlayer);
            }
        }
        #endregion

    }
}
