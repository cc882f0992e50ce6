/*
 * Runs the tutorial for the Kings mode as a chain of timed coroutine states built on
 * FiniteStateMachine. StartOnboardingFlow enters the shooting step, which hands over to the
 * hitting step, which hands over to the finishing step. Each step shows a hint, subscribes to one
 * KNEvents input event and moves on either when every player has done the action or when its
 * timeout ends. Per-step progress is kept in lists or flag arrays keyed by player id. Separately,
 * it places players at cannons once they are initialized and switches scene visuals and camera
 * between onboarding and normal play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalvoNor;
using LansaRex.CameraSystem;
using Frantics.UI;
using Frantics.Core;
using Frantics.PlayerComponents;

namespace Frantics.Kings
{
    public class KingsOnboarding : FiniteStateMachine, ISceneContextInjector
    {
        public enum EOnboardingState : byte
        {
            MovementTutorial,
            HitingTutorial,
            ShootingTutorial,
            FinishOnboarding
        };

        [Header("OnBoarding")]
        [SerializeField]
        private GameObject[] m_OnBoardingVisual;
        [SerializeField]
        private BaseCameraModule m_OnboardingCamera;
        [SerializeField]
        private BaseCameraModule m_OnboardingCamera2;
        [SerializeField]
        private MoveToTarget[] m_OnBoardingVisualStep2;
        [SerializeField]
        private GameObject[] m_Cannons;

        [SerializeField]
        [Header("Normal")]
        private GameObject[] m_NormalVisual;
        [SerializeField]
        private BaseCameraModule m_NormalCamera;
        /// <summary>
        /// Background colour read from the main camera in Awake, put back when the white onboarding
        /// space is hidden.
        /// </summary>
        private Color m_DefaultCameraColor;
        public bool WhiteSpacePassed
        {
            get
            {
                return m_WhiteSpacePassed;
            }
        }

        [Header("OnBoarding Settings")]
        [SerializeField]
        private float m_DelayBetweenSteps = 1.2f;
        private List<int> m_PlayersShooted = new List<int>();
        private List<int> m_PlayersSmashed = new List<int>();
        private List<int> m_PlayersMoved = new List<int>();

        /// <summary>
        /// Set to true in Awake and not changed anywhere else in this class.
        /// </summary>
        private bool m_WhiteSpacePassed;

        protected FSMState m_MovementTutorial;
        protected FSMState m_HitingTutorial;
        protected FSMState m_ShootingTutorial;
        protected FSMState m_FinishOnboarding;

        private KingsGameState m_GameState;
        /// <summary>
        /// One bitmask per player index: bit 0 tilted down, bit 1 up, bit 2 left, bit 3 right. It
        /// is created on the first movement message.
        /// </summary>
        private int[] m_PlayerMovementPassedFlags;

        public ServerSceneContext SceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Injection has to run first, because every later step reads SceneContext.
            this.Inject(cachedGameObject);

            m_WhiteSpacePassed = true;
            m_GameState = gameObject.GetComponent<KingsGameState>();

            // Only the movement and hitting states get exit handlers, and those handlers remove
            // the event listeners their enter coroutines added.
            m_MovementTutorial = CreateCoroutineState(EOnboardingState.MovementTutorial, null, OnEnterMovementTutorial, OnExitMovementTutorial);
            m_HitingTutorial = CreateCoroutineState(EOnboardingState.HitingTutorial, null, OnEnterHitingTutorial, OnExitHitingTutorial);
            m_ShootingTutorial = CreateCoroutineState(EOnboardingState.ShootingTutorial, null, OnEnterShootingTutorial);
            m_FinishOnboarding = CreateCoroutineState(EOnboardingState.FinishOnboarding, null, OnEnterFinishOnboarding);
            m_DefaultCameraColor = Camera.main.backgroundColor;
            KNEvents.Instance.AddListener<ServerPlayerManager.PlayersInitializedEvent>(OnPlayersInitialized);
        }

        /// <summary>
        /// Moves player i onto cannon i, so m_Cannons needs at least as many entries as there are
        /// players. A null entry leaves that player where it is.
        /// </summary>
        private void OnPlayersInitialized(ServerPlayerManager.PlayersInitializedEvent e)
        {
            List<ServerPlayer> players = SceneContext.PlayerManager.Players;
            for (int i = 0; i < players.Count; i++)
            {
                if (m_Cannons[i] != null)
                {
                    players[i].cachedTransform.position = m_Cannons[i].transform.position;
                }
            }
        }

        internal void StartOnboardingFlow()
        {
            // The flow begins at shooting rather than movement, so the order is shooting, then
            // hitting, then finish.
            ChangeState(m_ShootingTutorial);
        }

        /// <summary>
        /// Waits the configured delay, shows the tilt hint, starts listening to gyro input and
        /// frees players to move with action buttons disabled. If not every player has moved in two
        /// directions within 12 s, it forces the switch to hitting.
        /// </summary>
        private IEnumerator OnEnterMovementTutorial(FSMState fromState)
        {
            yield return new WaitForSeconds(m_DelayBetweenSteps);
            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent { m_setup = GetHitByName(HintText.Movement) });
            KNEvents.Instance.AddListener<KingsGyroAxisMessageEvent>(OnPlayerMove);
            SceneContext.PlayerManager.ChangeAllPlayerState(KingsPlayer.EPlayerState.FREE_MOVING);
            (this.SceneContext.PlayerManager as KingsPlayerManager).SetAllActionButtonsEnabled(false);
            yield return new WaitForSeconds(12f);
            ChangeState(m_HitingTutorial);
        }

        private void OnExitMovementTutorial(FSMState toState)
        {
            KNEvents.Instance.RemoveListener<KingsGyroAxisMessageEvent>(OnPlayerMove);
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
        }

        /// <summary>
        /// Only counts input from players who are actually in FREE_MOVING. Once every player has
        /// passed, it moves to the hitting step.
        /// </summary>
        private void OnPlayerMove(KingsGyroAxisMessageEvent e)
        {
            var index = SceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid);
            if (object.Equals(SceneContext.PlayerManager.GetPlayerFromIndex(index).CurrentState, KingsPlayer.EPlayerState.FREE_MOVING) && CheckAllPlayersMovement(index, e.Message))
            {
                ChangeState(m_HitingTutorial);
            }
        }

        /// <summary>
        /// Each message sets at most one direction bit. Y is checked before X, so a message with Y
        /// = -0.3 and X = 0.8 sets only bit 0, and a message with both axes at zero sets nothing.
        /// The result is true only when every player's mask has at least two different bits, for
        /// example 0b0101 for down and left.
        /// </summary>
        private bool CheckAllPlayersMovement(int playerID, GyroAxisMessage movement)
        {
            if (m_PlayerMovementPassedFlags == null)
            {
                m_PlayerMovementPassedFlags = new int[SceneContext.PlayerManager.Players.Count];
            }
            var testFlag = 0;
            if (movement.GetCalculatedY() < 0)
            {
                testFlag = 1 << 0;
            }
            else if (movement.GetCalculatedY() > 0)
            {
                testFlag = 1 << 1;
            }
            else if (movement.GetCalculatedX() < 0)
            {
                testFlag = 1 << 2;
            }
            else if (movement.GetCalculatedX() > 0)
            {
                testFlag = 1 << 3;
            }

            m_PlayerMovementPassedFlags[playerID] |= testFlag;

            bool result = true;

            // Loops over the current player count, so the flag array must not be shorter than it.
            // The array was sized from the same count when it was first created.
            for (int i = 0; i < SceneContext.PlayerManager.Players.Count; i++)
            {
                if (NumberOfBits(m_PlayerMovementPassedFlags[i]) < 2)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts set bits by clearing the lowest one on each pass. For 6 (110): 6 &amp; 5 = 4
        /// gives a count of 1, then 4 &amp; 3 = 0 gives a count of 2. Non-positive input returns 0.
        /// </summary>
        private int NumberOfBits(int input)
        {
            int count = 0;

            while (input > 0)
            {
                input &= (input - 1);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Presses only count once the 5 s lead-in has passed and the listener is added. After 7
        /// more seconds it finishes anyway.
        /// </summary>
        private IEnumerator OnEnterHitingTutorial(FSMState fromState)
        {
            yield return new WaitForSeconds(5f);
            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent { m_setup = GetHitByName(HintText.Smash) });
            KNEvents.Instance.AddListener<Input_ButtonDownEvent>(OnButtonPressed);
            yield return new WaitForSeconds(7f);
            ChangeState(m_FinishOnboarding);
        }

        private void OnExitHitingTutorial(FSMState toState)
        {
            KNEvents.Instance.RemoveListener<Input_ButtonDownEvent>(OnButtonPressed);
        }

        private void OnButtonPressed(Input_ButtonDownEvent e)
        {
            D.GameLog(e.PlayerId);
            // A repeated press from the same player is ignored, so the step completes only when
            // the number of distinct presser ids matches the player count.
            if (!m_PlayersSmashed.Contains(e.PlayerId))
            {
                m_PlayersSmashed.Add(e.PlayerId);
                if (m_PlayersSmashed.Count == SceneContext.PlayerManager.Players.Count)
                {
                    ChangeState(m_FinishOnboarding);
                }
            }
        }

        /// <summary>
        /// The zero-length wait still yields once before the hint appears. The step then switches
        /// every client UI to the action launcher and enables launchers, with a 13 s fallback.
        /// </summary>
        private IEnumerator OnEnterShootingTutorial(FSMState fromState)
        {
            yield return new WaitForSeconds(0f);
            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent { m_setup = GetHitByName(HintText.ShootFromCannon) });
            KNEvents.Instance.AddListener<KingsCannon.Kings_UnmountPlayerFromCannonEvent>(OnUnmountPlayerFromCannon);
            (SceneContext.PlayerManager as KingsPlayerManager).UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.ACTION_LAUNCHER);
            (SceneContext.PlayerManager as KingsPlayerManager).SetAllActionLaunchersEnabled(true);
            yield return new WaitForSeconds(13f);
            OnFinishShootingStep();
        }

        private void OnUnmountPlayerFromCannon(KingsCannon.Kings_UnmountPlayerFromCannonEvent e)
        {
            // Counts each player id once. When all players have left their cannons, the step ends
            // early.
            if (!m_PlayersShooted.Contains(e.PlayerId))
            {
                m_PlayersShooted.Add(e.PlayerId);
                if (m_PlayersShooted.Count == SceneContext.PlayerManager.Players.Count)
                {
                    OnFinishShootingStep();
                }
            }
        }

        /// <summary>
        /// Shared by the all-shot path and the timeout path. It hides the hint and unsubscribes
        /// before moving to hitting.
        /// </summary>
        private void OnFinishShootingStep()
        {
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            KNEvents.Instance.RemoveListener<KingsCannon.Kings_UnmountPlayerFromCannonEvent>(OnUnmountPlayerFromCannon);
            ChangeState(m_HitingTutorial);
        }

        /// <summary>
        /// Only hides the last hint and waits 2 s. Nothing follows inside this coroutine.
        /// </summary>
        private IEnumerator OnEnterFinishOnboarding(FSMState fromState)
        {
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// The onboarding and normal visuals are always set to opposite states. Showing the
        /// onboarding space also loads the onboarding camera module and paints the background
        /// white. Hiding it restores the normal module and the colour saved in Awake.
        /// </summary>
        public void ShowOnBoardingWhiteSpace(bool show)
        {
            for (int i = 0; i < m_OnBoardingVisual.Length; i++)
            {
                m_OnBoardingVisual[i].SetActive(show);
            }
            for (int i = 0; i < m_NormalVisual.Length; i++)
            {
                m_NormalVisual[i].SetActive(!show);
            }
            if (show)
            {
                SceneContext.CameraController.LoadModule(m_OnboardingCamera);
                Camera.main.backgroundColor = new Color(1f, 1f, 1f);
            }
            else
            {
                SceneContext.CameraController.LoadModule(m_NormalCamera);
                Camera.main.backgroundColor = m_DefaultCameraColor;
            }
        }

        public class FinishShootingStepEvent : KNBaseEvent
        {

        }
        public enum HintText
        {
            ShootFromCannon,
            Movement,
            Smash,
            HowToWin
        }
        /// <summary>
        /// Static table that holds hint text and layout for each HintText value. All four values
        /// have an entry, so the lookup below finds every enum member.
        /// </summary>
        private static Dictionary<HintText, HintSetup> m_hints = new Dictionary<HintText, HintSetup>
        {
            {
                HintText.ShootFromCannon, new HintSetup
                {
                    hintText = "Drag and let go to shoot.",
                    hintPosition = HintSetup.HintPosition.TOP_CENTER
                }
            },
            {
                HintText.Movement, new HintSetup
                {
                    hintText = "Tilt to run.",
                    hintPosition = HintSetup.HintPosition.TOP_CENTER
                }
            },
            {
                HintText.Smash, new HintSetup
                {
                    hintText = "Press the button to use your baseball bat.",
                    hintPosition = HintSetup.HintPosition.TOP_CENTER
                }
            },
                        {
                HintText.HowToWin, new HintSetup
                {
                    titleText = "HOW TO WIN",
                    hintText = "Be two, and only two,\nplayers on the platform to win.",
                    hintPosition = HintSetup.HintPosition.CENTER,
                    stayOnScreenTime = 5f
                }
            }
        };
        /// <summary>
        /// A plain dictionary lookup. A value missing from the table would throw
        /// KeyNotFoundException.
        /// </summary>
        public static HintSetup GetHitByName(HintText name)
        {
            return m_hints[name];
        }
    }
}
