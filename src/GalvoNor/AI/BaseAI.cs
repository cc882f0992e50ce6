/*
 * Acts as a simulated client player: a finite state machine whose states follow the UIClientStates
 * of the ServerPlayer it is bound to. Initialize injects the scene context, randomizes the
 * personality, creates the states, registers with the AI manager, links itself to the player, then
 * applies the player's current client state. SetClientState is the entry point for later updates:
 * it switches the machine, falling back to EMPTY for unknown states, and starts or cancels a
 * delayed ready press. State handlers answer the server by raising KNEvents messages tagged with
 * the player's Guid, covering sabotage choices while dead, cooldown completion and calibration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Frantics;
using Frantics.Boosts;
using Frantics.Core;
using UnityEngine;
using Frantics.UIClient;
using Frantics.PELLERIXGameAnalytics;
using Frantics.PlayerComponents;

namespace GalvoNor.AI
{
    /// <summary>
    /// This script is what gets instantiated to the client prefab to pretend to be AI, simulating a human player
    /// the goal is to approximate a human hitting a "ready" to play button
    /// </summary>
    public class BaseAI : FiniteStateMachine, ISceneContextInjector
    {
        [SerializeField]
        private PersonalityNPC m_Personality;
        public PersonalityNPC Personality { get { return m_Personality; } }

        [SerializeField]
        private float m_MinSabotageDelay = 2.0f;

        [SerializeField]
        private float m_MaxSabotageDelay = 3.0f;

        private ServerPlayer m_Player;
        public ServerPlayer Player { get { return m_Player; } }

        /// <summary>
        /// Time of the last sabotage (or of death) and the drawn gap, which together decide when
        /// OnUpdateDeadState fires next.
        /// </summary>
        private float m_LastSabotageTimeStamp;
        private float m_TimeBeforeNextSabotage;
        public ServerSceneContext SceneContext { get; set; }

        /// <summary>
        /// The latest state given to SetClientState; the dead state reads its SabotagesDisabled
        /// flag.
        /// </summary>
        protected BaseClientState m_ClientState;

        FSMState m_EmptyState;
        FSMState m_DisableGameState;
        FSMState m_WaitForReadyState;
        FSMState m_PlayerChoiceState;
        FSMState m_DeadState;
        FSMState m_SabotageState;
        FSMState m_LookAtTVState;

        /// <summary>
        /// Non-null while a delayed ready press is pending, which stops SetClientState from
        /// starting a second one.
        /// </summary>
        Coroutine m_ReadyCoroutine;
        public void Initialize(ServerPlayer p)
        {
            // Injection comes first because the registration below, and every handler, reads
            // SceneContext.
            this.Inject(gameObject);

            m_Personality.RandomizeSkills();

            m_EmptyState = CreateState(UIClientStates.EMPTY);
            m_DisableGameState = CreateState(UIClientStates.DISABLE_GAME);
            m_PlayerChoiceState = CreateCoroutineState(UIClientStates.PLAYER_CHOICE, OnUpdatePlayerChoice, OnEnterPlayerChoice);
            m_DeadState = CreateState(UIClientStates.DEAD, OnUpdateDeadState, OnEnterDeadState);
            m_SabotageState = CreateState(UIClientStates.SABOTAGE_TIMER, OnUpdateSabotageState);
            m_LookAtTVState = CreateState(UIClientStates.LOOK_AT_TV);
            // CALIBRATE is not kept in a field and is reached only through ChangeState by its enum
            // value.
            CreateState(UIClientStates.CALIBRATE, null, OnEnterCalibrate);

            // Registration is skipped when there is no context or AI manager, and OnDestroy
            // applies the same check before removing.
            if (SceneContext != null && SceneContext.AIManager != null)
            {
                SceneContext.AIManager.AddAI(this);
            }

            m_Player = p;
            // Two-way link: the player can reach this AI, and handlers use Player.Guid.
            m_Player.AI = this;

            InitializeAI();
            
            // States must already exist here, since SetClientState immediately changes to the
            // player's UI state.
            SetClientState(m_Player.BaseClientState);
        }

        /// <summary>
        /// Subclass hook, called after the player is bound and before the first state is applied.
        /// </summary>
        protected virtual void InitializeAI()
        {

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (SceneContext != null && SceneContext.AIManager != null)
            {
                SceneContext.AIManager.RemoveAI(this);
            }
        }

        public virtual void SetClientState(BaseClientState clientState)
        {
            // Unity's overloaded equality makes `this == null` true once the component is
            // destroyed, so late calls are ignored.
            if (this == null || cachedGameObject == null) { return; }
            m_ClientState = clientState;

            ChangeState(clientState.UIState);

            // A ready press is scheduled only while the client state requires one, and a pending
            // press is cancelled as soon as it no longer does.
            if (m_ClientState.MustPressReady)
            {
                if (m_ReadyCoroutine == null)
                {
                    m_ReadyCoroutine = StartCoroutine(PressReadyDelayed());
                }
            }
            else if (m_ReadyCoroutine != null)
            {
                StopCoroutine(m_ReadyCoroutine);
                m_ReadyCoroutine = null;
            }
        }

        public override void ChangeState(Enum newState)
        {
            // UI states the AI created no state for, for example any UIClientStates value not
            // built in Initialize, land in EMPTY instead.
            if (HasState(newState))
            {
                base.ChangeState(newState);
            }
            else
            {
                base.ChangeState(UIClientStates.EMPTY);
            }
        }

        IEnumerator PressReadyDelayed()
        {
            // The random 0.5–4 s delay imitates a human; the requirement is checked again when the
            // delay ends, since the state may have changed meanwhile.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 4.0f));
            
            if (Player.BaseClientState.MustPressReady)
            {
                KNEvents.Instance.Raise(new ReadyToPlayMessageEvent() { PlayerGuid = Player.Guid });
            }
        }

        protected virtual IEnumerator OnEnterPlayerChoice(FSMState fromState)
        {
            yield return null;
        }

        protected virtual void OnUpdatePlayerChoice()
        {

        }

        protected virtual void OnEnterDeadState(FSMState fromState)
        {
            // Arms the first sabotage; with the defaults it fires 2–3 s after death.
            m_TimeBeforeNextSabotage = UnityEngine.Random.Range(m_MinSabotageDelay, m_MaxSabotageDelay);
            m_LastSabotageTimeStamp = Time.time;
        }

        /// <summary>
        /// When the rules and the client state both allow sabotage and the drawn gap has elapsed,
        /// this draws a new gap and sends a sabotage choice. For example, dying at t=10 with a 2.4
        /// s draw fires on the first update after t=12.4. Tutorials always use the first available
        /// sabotage, other games a random one. The target is a random alive player, since the
        /// integer Random.Range excludes its upper bound.
        /// </summary>
        protected virtual void OnUpdateDeadState()
        {
            if (SceneContext.GameRules.SabotagesEnabled && !m_ClientState.SabotagesDisabled)
            {
                var timeStamp = Time.time;
                if ((timeStamp - m_LastSabotageTimeStamp) > m_TimeBeforeNextSabotage)
                {
                    m_TimeBeforeNextSabotage = UnityEngine.Random.Range(m_MinSabotageDelay, m_MaxSabotageDelay);
                    m_LastSabotageTimeStamp = timeStamp;

                    var aliveClients = SceneContext.PlayerManager.AlivePlayers;
                    int boostIndex = 0;

                    if (!SceneContext.Config.IsTutorial)
                    {
                        boostIndex = UnityEngine.Random.Range(0, SceneContext.GameRules.Sabotage.AvailableSabotages.Count);
                    }

                    BoostType boostType = SceneContext.GameRules.Sabotage.AvailableSabotages[boostIndex];

                    KNEvents.Instance.Raise(new SabotagePlayerChoiceMessageEvent()
                    {
                        PlayerGuid = Player.Guid,
                        Message = new SabotagePlayerChoiceMessage()
                        {
                            TargetPlayerGUID = aliveClients[UnityEngine.Random.Range(0, aliveClients.Count)].Guid,
                            SabotageType = boostType
                        }
                    });
                }
            }
        }

        protected virtual void OnUpdateSabotageState()
        {
            
            // Uses the tutorial or normal cooldown, and raises the event on every update past it
            // until the client state moves the machine out of this state.
            if (CurrentStateTime > (SceneContext.Config.IsTutorial ? SceneContext.GameRules.Sabotage.TutorialCooldown : SceneContext.GameRules.Sabotage.NormalCooldown))
            {
                KNEvents.Instance.Raise(new SabotageCooldownCompleteEvent()
                {
                    PlayerGuid = Player.Guid,
                    Message = new SabotageCooldownCompleteMessage() { }
                });
            }
        }

        private void OnEnterCalibrate(FSMState fromState)
        {
            // Calibration is reported complete as soon as the state is entered, with no real gyro
            // input.
            KNEvents.Instance.Raise(new GyroCalibrationCompleteEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new GyroCalibrationCompleteMessage()
                {

                }
            });
        }
    }
}
