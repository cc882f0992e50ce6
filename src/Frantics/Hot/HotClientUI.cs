/*
 * Hot-specific client phone UI layered on the generic client UI. It registers enter and exit
 * handlers for the player-choice, action-button and reached-finish states, and it owns a
 * hold-to-fill progress button. Synced HotClientState values decide what each state shows: the
 * gift description and a repeating attention prompt during assembly, the progress button in place
 * of the normal action button, and the finishing-place text. Press and release events set
 * m_IsButtonPressed, which the fill coroutine checks at the end of each cycle to decide whether to
 * restart. The server's refresh flag restarts the fill from empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Frantics.UIClient;
using Frantics.Core;
using GalvoNor;
using Frantics.UI;

namespace Frantics.Hot
{
    public class HotClientUI : UIClientGameSpecific, IHotClientSceneContextInjector
    {
        [SerializeField]
        private HotRules m_Rules;

        /// <summary>
        /// Vertical anchored position given to the progress button in Awake; the default is -520.
        /// </summary>
        [SerializeField]
        private float m_ButtonOffsetY = -13 * 40;

        [SerializeField]
        private RectTransform m_RaceCompletePanel;

        [SerializeField]
        private TMP_Text m_RaceCompleteText;

        [SerializeField]
        private PressButton m_ProgressButtonPrefab;

        private PressButton m_ProgressButton;

        private Coroutine m_ProgressButtonRoutine;

        private bool m_IsWaitingForResponse;

        private Coroutine m_AttentionRoutine;

        /// <summary>
        /// Last DoRefreshProgressButton value seen, so that SetClientState reacts only to a change
        /// from false to true.
        /// </summary>
        private bool m_WasRefreshProgressButtonRefreshed;

        /// <summary>
        /// True between a press event and the next release event. It decides whether a finished
        /// fill cycle starts again.
        /// </summary>
        private bool m_IsButtonPressed;

        #region Accessors

        public HotClientSceneContext HotClientSceneContext { get; set; }

        #endregion

        #region Unity

        /// <summary>
        /// Injection must come before the button setup below, which reads the scene context's
        /// client UI settings. The progress button is cloned under this object, hidden until the
        /// action-button state, given the 2D button sprite, moved to m_ButtonOffsetY and emptied.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.Inject(this.gameObject);

            this.m_RaceCompletePanel.gameObject.SetActive(false);

            this.CreateState(UIClientStates.PLAYER_CHOICE, null, OnEnterAssembleState, OnExitAssembleState);
            this.CreateState(UIClientStates.ACTION_BUTTON, null, OnEnterActionButtonState, OnExitActionButtonState);
            this.CreateState(HotUIClientStates.REACHED_FINISH, null, OnEnterRaceCompleteState, OnExitRaceCompleteState);

            this.m_ProgressButton = Instantiate(this.m_ProgressButtonPrefab, this.transform, false);
            this.m_ProgressButton.gameObject.SetActive(false);
            Sprite buttonSprite = this.HotClientSceneContext.ClientUI.Setting.ButtonSprite2D;
            this.m_ProgressButton.SetTextureForButton(buttonSprite);
            Vector2 pos = m_ProgressButton.GetComponent<RectTransform>().anchoredPosition;
            pos.y = this.m_ButtonOffsetY;
            this.m_ProgressButton.GetComponent<RectTransform>().anchoredPosition = pos;
            this.m_FillController = m_ProgressButton.gameObject.GetComponent<ButtonFillController>();
            m_FillController.SetFill(0.0f);

            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonPressed);
            KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonReleased);
            KNEvents.Instance.AddListener<PlayerChoiceEvent>(OnPlayerChoiceEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonPressed);
            KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonReleased);
            KNEvents.Instance.RemoveListener<PlayerChoiceEvent>(OnPlayerChoiceEvent);
        }

        /// <summary>
        /// Any answer stops the attention loop. Clearing m_IsWaitingForResponse also makes a
        /// running loop exit at its next check.
        /// </summary>
        private void OnPlayerChoiceEvent(PlayerChoiceEvent e)
        {
            if (this.m_AttentionRoutine != null)
            {
                this.StopCoroutine(m_AttentionRoutine);
            }
            m_IsWaitingForResponse = false;
        }

        private ButtonFillController m_FillController;
        /// <summary>
        /// Restarts the fill only on a rising edge of DoRefreshProgressButton while
        /// UseProgressButton is set. For flags false, true, true across three updates, only the
        /// second update restarts it. The fill is reset to empty. If the button is still held, a
        /// new cycle starts with the current state's duration; otherwise the routine handle is
        /// cleared so the next press starts one.
        /// </summary>
        public override void SetClientState(BaseClientState clientState)
        {
            base.SetClientState(clientState);
            HotClientState state = (HotClientState)clientState;
            if (state.UseProgressButton && !this.m_WasRefreshProgressButtonRefreshed && state.DoRefreshProgressButton)
            {
                if (this.m_ProgressButtonRoutine != null)
                {
                    this.StopCoroutine(this.m_ProgressButtonRoutine);
                }
                this.m_FillController.SetFill(0.0f);
                if (this.m_IsButtonPressed)
                {
                    HotClientState s = (HotClientState)this.m_ClientState;
                    this.m_ProgressButtonRoutine = this.StartCoroutine(AnimateProgressButtonFill(s.ProgressButtonDuration));
                }
                else
                {
                    this.m_ProgressButtonRoutine = null;
                }
            }
            this.m_WasRefreshProgressButtonRefreshed = state.DoRefreshProgressButton;
        }

        #endregion

        #region Events

        /// <summary>
        /// A press starts a fill only when the progress button is visible and no cycle is already
        /// running, so repeated presses do not stack coroutines.
        /// </summary>
        private void OnButtonPressed(OnButtonPressedEvent e)
        {
            D.GameLog("OnButtonPressed");
            HotClientState s = (HotClientState)this.m_ClientState;
            if (this.m_ProgressButton.gameObject.activeSelf && this.m_ProgressButtonRoutine == null)
            {
                this.m_ProgressButtonRoutine = this.StartCoroutine(AnimateProgressButtonFill(s.ProgressButtonDuration));
            }
            this.m_IsButtonPressed = true;
        }

        private void OnButtonReleased(OnButtonReleasedEvent e)
        {
            D.GameLog("OnButtonReleasedEvent");
            this.m_IsButtonPressed = false;
        }

        /// <summary>
        /// On this player's turn, it prompts for attention and repeats the prompt every 7 seconds
        /// until an answer clears the flag. When a gift string is present, it also shows the first
        /// part parsed from that string, with a name built from that part and the current part
        /// position. On other players' turns, it stops any prompt loop and switches the generic UI
        /// to waiting for other players.
        /// </summary>
        private void OnEnterAssembleState(FSMState fromState)
        {
            D.GameLog("OnEnterAssembleState");
            HotClientState s = (HotClientState)this.m_ClientState;
            if (s.IsPlayersTurn)
            {
                this.HotClientSceneContext.ClientUI.GetPlayersAttention(false);
                this.m_IsWaitingForResponse = true;
                this.m_AttentionRoutine = this.StartCoroutine(LoopGetAttentionAnnoyingness());
                if (!string.IsNullOrEmpty(s.CurrentGiftPartString))
                {
                    var partDefs = this.m_Rules.GetPartDefinitionsFromString(s.CurrentGiftPartString);
                    var giftPosition = (HotVehiclePartPosition)s.CurrentPartPosition;
                    var def = partDefs[0];
                    var name = HotRules.Instance.GetPartGiftName(def, giftPosition);
                    this.GenericUI.PlayerChoice.SetDescriptionData(def.UISprite, name, def.Description.NapLocalized(), 0);
                }
            }
            else
            {
                if (this.m_AttentionRoutine != null)
                {
                    this.StopCoroutine(this.m_AttentionRoutine);
                }
                this.m_IsWaitingForResponse = false;
                this.GenericUI.ChangeState(UIClientStates.WAIT_FOR_OTHER_PLAYERS);
            }
            this.HotClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.ASSEMBLY);
        }

        /// <summary>
        /// Leaving the state always ends the prompt loop and puts the how-to-play button back in
        /// its default spot.
        /// </summary>
        private void OnExitAssembleState(FSMState toState)
        {
            D.GameLog("OnExitAssembleState");
            if (this.m_AttentionRoutine != null)
            {
                this.StopCoroutine(this.m_AttentionRoutine);
            }
            this.m_IsWaitingForResponse = false;
            this.HotClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.DEFAULT);
        }

        /// <summary>
        /// Chooses the text from CurrentRacePosition. Values above 4, including the unset default
        /// 255, show the not-finished text. Positions 1 to 3 each have their own text. Anything
        /// else, that is 4 or 0, shows the fourth-place text.
        /// </summary>
        private void OnEnterRaceCompleteState(FSMState fromState)
        {
            this.m_RaceCompletePanel.gameObject.SetActive(true);
            if (((HotClientState)this.m_ClientState).CurrentRacePosition > 4)
            {
                this.m_RaceCompleteText.SetNapText("GEN_FinishedNot".NapLocalized());
            }
            else if (((HotClientState)this.m_ClientState).CurrentRacePosition == 1)
            {
                this.m_RaceCompleteText.SetNapText("GEN_Finished1st".NapLocalized());
            }
            else if (((HotClientState)this.m_ClientState).CurrentRacePosition == 2)
            {
                this.m_RaceCompleteText.SetNapText("GEN_Finished2nd".NapLocalized());
            }
            else if (((HotClientState)this.m_ClientState).CurrentRacePosition == 3)
            {
                this.m_RaceCompleteText.SetNapText("GEN_Finished3rd".NapLocalized());
            }
            else
            {
                this.m_RaceCompleteText.SetNapText("GEN_Finished4th".NapLocalized());
            }
        }

        private void OnExitRaceCompleteState(FSMState toState)
        {
            this.m_RaceCompletePanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The generic action button is hidden and the progress button shown only when the state
        /// asks for it. The race-start vibration plays in either case.
        /// </summary>
        private void OnEnterActionButtonState(FSMState fromState)
        {
            D.GameLog("OnEnterActionButtonState");
            if (((HotClientState)this.m_ClientState).UseProgressButton)
            {
                this.HotClientSceneContext.ClientUI.ActionButtonWidget.gameObject.SetActive(false);
                this.m_ProgressButton.gameObject.SetActive(true);
            }
            Vibration.Vibrate(HotRules.Instance.RaceStartVibrationLength, true);
        }

        private void OnExitActionButtonState(FSMState toState)
        {
            D.GameLog("OnExitActionButtonState");
            this.m_ProgressButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The fill rises linearly from 0 to 1 over duration: with 2 seconds, 0.5 s in gives t = 1
        /// - 1.5/2 = 0.25. After one more frame the fill drops to empty, and if the button is still
        /// held a new cycle is chained with the current duration. A duration of zero or less, such
        /// as the default -1, skips the loop, so no division takes place.
        /// </summary>
        private IEnumerator AnimateProgressButtonFill(float duration)
        {
            D.GameLog("AnimateProgressButtonFill - duration: " + duration);
            float endTime = Time.time + duration;
            while (Time.time < endTime)
            {
                float t = 1.0f - ((endTime - Time.time) / duration);
                this.m_FillController.SetFill(t);
                yield return null;
            }
            yield return null;
            this.m_FillController.SetFill(0.0f);
            if (this.m_IsButtonPressed)
            {
                HotClientState s = (HotClientState)this.m_ClientState;
                this.m_ProgressButtonRoutine = this.StartCoroutine(AnimateProgressButtonFill(s.ProgressButtonDuration));
            }
            else
            {
                this.m_ProgressButtonRoutine = null;
            }
        }

        /// <summary>
        /// Waits 7 seconds between prompts and rechecks the flag after each wait. An answer during
        /// the wait therefore suppresses the next prompt and ends the loop.
        /// </summary>
        private IEnumerator LoopGetAttentionAnnoyingness()
        {
            while (this.m_IsWaitingForResponse)
            {
                yield return new WaitForSeconds(7.0f);
                if (this.m_IsWaitingForResponse)
                {
                    this.HotClientSceneContext.ClientUI.GetPlayersAttention(false);
                }
            }
        }
        #endregion
    }
}
