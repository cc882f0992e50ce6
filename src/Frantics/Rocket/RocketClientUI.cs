/*
 * Drives the rocket client screens through two FSM states registered in Awake: player choice and
 * reached-finish. Entering player choice reads the synced RocketClientState. On the player's turn
 * it nudges the player at once, starts a coroutine that repeats the nudge while
 * m_IsWaitingForResponse stays true, and fills the choice panel from the first part decoded from
 * the part string. Otherwise it moves the generic UI to waiting. Exiting the state, or a
 * PlayerChoiceEvent, clears the flag and stops the coroutine, and the finish state shows a panel
 * whose text comes from the race position.
 */
using Frantics.UIClient;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using GalvoNor;
using Frantics.UI;

namespace Frantics.Rocket
{

    public class RocketClientUI : UIClientGameSpecific, IRocketClientSceneContextInjector
    {
        public RocketClientSceneContext RocketClientSceneContext { get; set; }

        [SerializeField]
        TMP_Text m_CurrentPartText;

        [SerializeField]
        RectTransform m_RaceCompletePanel;

        [SerializeField]
        TMP_Text m_RaceCompleteText;

        /// <summary>
        /// Loop condition for the nudge coroutine. Clearing it ends the loop at its next check even
        /// if the coroutine is not stopped.
        /// </summary>
        bool m_IsWaitingForResponse = false;
        Coroutine m_AttentionRoutine = null;

        protected override void Awake()
        {
            base.Awake();

            CreateState(UIClientStates.PLAYER_CHOICE, null, OnEnterPlayerChoice, OnExitPlayerChoice);
            CreateState(ERocketClientUIState.REACHED_FINISH, null, OnEnterRaceCompleteState, OnExitRaceCompleteState);
        }

        protected override void Start()
        {
            base.Start();
            RocketClientSceneContextInjector.Inject(this, gameObject);
        }

        private void OnPlayerChoiceEvent(PlayerChoiceEvent e)
        {
            // Stops the nudging as soon as a choice arrives instead of at the coroutine's next
            // 7-second check.
            if (m_AttentionRoutine != null)
            {
                StopCoroutine(m_AttentionRoutine);
            }
            m_IsWaitingForResponse = false;
        }

        void OnEnterPlayerChoice(FSMState fromState)
        {
            RocketClientState clientState = (RocketClientState)m_ClientState;

            if (clientState.IsPlayersTurn)
            {
                RocketClientSceneContext.ClientUI.GetPlayersAttention(false);
                m_IsWaitingForResponse = true;
                m_AttentionRoutine = StartCoroutine(LoopGetAttentionAnnoyingness());

                if (!string.IsNullOrEmpty(clientState.CurrentPartString))
                {
                    var defs = RocketRules.Instance.GetPartDefinitionsFromString(clientState.CurrentPartString);
                    // The byte is cast straight to the enum, so it must hold a valid
                    // RocketPartPosition value.
                    RocketPartPosition position = (RocketPartPosition)clientState.CurrentPartPosition;
                    // Indexing [0] needs at least one definition decoded from the non-empty
                    // string.
                    RocketRules.PartDefinition part = defs[0];
                    string partGiftName = RocketRules.Instance.GetPartGiftName(part, position);
                    GenericUI.PlayerChoice.SetDescriptionData(part.UISprite, partGiftName, part.Description.NapLocalized(), 0);
                }
            }
            else
            {
                // Not this player's turn: end any nudging before switching to the waiting screen.
                if (m_AttentionRoutine != null)
                {
                    StopCoroutine(m_AttentionRoutine);
                }
                m_IsWaitingForResponse = false;
                GenericUI.ChangeState(UIClientStates.WAIT_FOR_OTHER_PLAYERS);
            }
            // Runs in both branches. OnExitPlayerChoice puts the button back to DEFAULT.
            RocketClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.ASSEMBLY);
        }

        void OnExitPlayerChoice(FSMState fromState)
        {
            if (m_AttentionRoutine != null)
            {
                StopCoroutine(m_AttentionRoutine);
            }
            m_IsWaitingForResponse = false;
            RocketClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.DEFAULT);
        }

        void OnEnterRaceCompleteState(FSMState fromState)
        {
            m_RaceCompletePanel.gameObject.SetActive(true);

            // Positions 1 to 3 get their own text and 4 falls to the last branch, as does 0.
            // Anything above 4, such as the initial 255, reads as not finished.
            if (((RocketClientState)m_ClientState).CurrentRacePosition > 4)
            {
                m_RaceCompleteText.SetNapText("GEN_FinishedNot".NapLocalized());
            }
            else if (((RocketClientState)m_ClientState).CurrentRacePosition == 1)
            {
                m_RaceCompleteText.SetNapText("GEN_Finished1st".NapLocalized());
            }
            else if (((RocketClientState)m_ClientState).CurrentRacePosition == 2)
            {
                m_RaceCompleteText.SetNapText("GEN_Finished2nd".NapLocalized());
            }
            else if (((RocketClientState)m_ClientState).CurrentRacePosition == 3)
            {
                m_RaceCompleteText.SetNapText("GEN_Finished3rd".NapLocalized());
            }
            else
            {
                m_RaceCompleteText.SetNapText("GEN_Finished4th".NapLocalized());
            }
        }

        void OnExitRaceCompleteState(FSMState toState)
        {
            m_RaceCompletePanel.gameObject.SetActive(false);
        }

        IEnumerator LoopGetAttentionAnnoyingness()
        {
            while (m_IsWaitingForResponse)
            {
                // Waits first, then rechecks the flag. The first repeat comes 7 seconds after the
                // immediate nudge, and none fires if waiting ended during the wait.
                yield return new WaitForSeconds(7.0f);
                if (m_IsWaitingForResponse)
                {
                    RocketClientSceneContext.ClientUI.GetPlayersAttention(false);
                }
            }
        }

        public override GameObject GetPlayerChoiceDescriptionObject()
        {
            return m_CurrentPartText.gameObject;
        }
    }
}
