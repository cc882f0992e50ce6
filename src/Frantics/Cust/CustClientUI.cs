/*
 * Client UI for the Cust scene with two states. Entering the customise-avatar state picks which
 * avatar screen to show from saved or locally stored progress. In the finished state an
 * everybody-ready button must be held for m_PressButtonDuration seconds to send the ready message.
 * Global button press and release events set a held flag and reset the fill, and OnFinishedUpdate
 * grows the fill while the button stays held. SetClientState passes server state on to the screen
 * manager.
 */
using GalvoNor;
using GalvoNor.Audio;
using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Cust
{
    public class CustClientUI : UIClientGameSpecific, ICustClientSceneContextInjector
    {
        public CustClientSceneContext CustClientSceneContext { get; set; }

        [SerializeField] private CustScreenManager m_ScreenManagerPrefab;
        private CustScreenManager m_ScreenManager;

        private CustFinishScreen m_FinishedScreen;

        [SerializeField] private PressButton m_EverybodyReadyButtonPrefab;
        private PressButton m_EverybodyReadyButtonWidget;
        private ButtonFillController m_FillController;

        private AudioClipHandle m_EveryoneReadyAudioSource = null;

        [SerializeField] private Sprite m_ButtonImage;

        [SerializeField] private float m_EverybodyReadyOffsetY;
        [SerializeField] private float m_PressButtonDuration = 2.5f;

        private float m_ButtonHeldTimer;
        private bool m_ButtonHeld;

        private bool m_HasConfirmedAvatar;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // Customise has only an enter handler, while finished also gets a per-frame update
            // that drives the hold-to-confirm fill.
            CreateState(CustUIClientStates.CUSTOMIZE_AVATAR, null, OnCustomizeAvatarEnter, null);
            CreateState(CustUIClientStates.FINISHED, OnFinishedUpdate, OnFinishedEnter, null);

            m_ScreenManager = Instantiate(m_ScreenManagerPrefab, transform, false);
            m_ScreenManager.Initialize();
            // The true argument includes inactive children, so the finish screen is found even
            // while hidden.
            m_FinishedScreen = m_ScreenManager.GetComponentInChildren<CustFinishScreen>(true);

            // The ready button is a child of the finish screen, so it shows and hides with that
            // screen. Its Y position is replaced by m_EverybodyReadyOffsetY.
            m_EverybodyReadyButtonWidget = Instantiate(m_EverybodyReadyButtonPrefab, m_FinishedScreen.GetComponent<RectTransform>(), false);

            var newPosition = m_EverybodyReadyButtonWidget.GetComponent<RectTransform>().anchoredPosition;
            newPosition.y = m_EverybodyReadyOffsetY;
            m_EverybodyReadyButtonWidget.GetComponent<RectTransform>().anchoredPosition = newPosition;
            m_EverybodyReadyButtonWidget.SetTextureForButton(m_ButtonImage);
            m_FillController = m_EverybodyReadyButtonWidget.gameObject.GetComponent<ButtonFillController>();
            m_FillController.SetFill(0);

            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonPressed);
            KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonReleased);
        }

        /// <summary>
        /// The listeners are removed here because the global event hub would otherwise keep calling
        /// this destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonPressed);
            KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonReleased);
        }

        protected override void Update()
        {
            base.Update();
            if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadMultiply))
            {
                CustClientSceneContext.ClientUI.ShowMessageBar("Wauw this is actually working!");
            }
        }

        public override void SetClientState(BaseClientState clientState)
        {
            base.SetClientState(clientState);

            // Shaking is only switched off here and never switched back on, so once disabled it
            // stays off for this UI.
            if (((CustClientState) clientState).ShakingDisabled)
            {
                m_ScreenManager.EnableShaking(false);
            }

            m_ScreenManager.UpdateSelectableAvatars(clientState.ClaimedAvatars);
            m_ScreenManager.ChosenAvatarResponse(clientState.AvatarSelectionValid);

            m_ScreenManager.ShowAcceptFoxMessageOverlay(((CustClientState) clientState).ShowAcceptButton);
        }

        protected override void Start()
        {
            base.Start();

            // First UI State
            CustClientSceneContext.ClientUI.ChangeState(UIClientStates.LOOK_AT_TV);
        }

        private void OnButtonPressed(OnButtonPressedEvent e)
        {
            m_FillController.SetFill(0);
            m_ButtonHeldTimer = 0f;

            // The old audio handle is released before a new one starts, so repeated presses do not
            // leave earlier clips playing.
            if (m_EveryoneReadyAudioSource != null)
            {
                m_EveryoneReadyAudioSource = AudioClipHandle.ReleaseHandle(m_EveryoneReadyAudioSource);
            }

            m_EveryoneReadyAudioSource = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADY);

            m_ButtonHeld = true;
        }
        private void OnButtonReleased(OnButtonReleasedEvent e)
        {
            m_FillController.SetFill(0);
            m_ButtonHeldTimer = 0f;

            if (m_EveryoneReadyAudioSource != null)
            {
                m_EveryoneReadyAudioSource = AudioClipHandle.ReleaseHandle(m_EveryoneReadyAudioSource);
            }

            m_ButtonHeld = false;
        }

        public void ConfirmedAvatar()
        {
            m_HasConfirmedAvatar = true;
        }

        private void OnCustomizeAvatarEnter(FSMState fromState)
        {
            // A missing previous state is logged as NONE.
            D.GameLog("OnCustomizeAvatarEnter - fromState: " + (fromState != null ? fromState.name : "NONE") +
                 " {HasCustomized:" + m_ClientState.HasCustomized + ", m_HasConfirmedAvatar:" + m_HasConfirmedAvatar +"}");

            // Make sure the connection overlay is closed since we are designing the avatar
            // If the connection overlay is open we will not see the "off-screen" avatar, but design it directly on screen.
            GenericUI.SetConnectionOverlayVisible(false);

            Vibration.Vibrate(500, true);

            // If the player has already finished customizing the player some time ago it will have saved the data in PlayerData already and we can skip this.
            if (m_ClientState.HasCustomized)
            {
                m_ScreenManager.AvatarWidget.EnableWebCam(false);
                m_ScreenManager.AvatarWidget.Player = PlayerData.LocalData;
                m_ScreenManager.AvatarName = PlayerData.LocalData.PlayerName;
                m_ScreenManager.PhotoTex = PlayerData.LocalData.AvatarPhoto;

                // A player who already confirmed goes on to the shape screen, and otherwise sees
                // the confirm screen again.
                if (m_HasConfirmedAvatar)
                {
                    m_ScreenManager.ShowScreen<CustShapeScreen>();
                }
                else
                {
                    m_ScreenManager.ShowScreen<CustConfirmScreen>();
                }
            }

            else if (CustClientPlayerStorage.Instance.IsFullyCustomized)
            {
                SetPhotoFromStorage();
                m_ScreenManager.SetName(CustClientPlayerStorage.Instance.PlayerName);

                m_ScreenManager.ShowScreen<CustConfirmScreen>();
            }
            else if (CustClientPlayerStorage.Instance.IsPhotoTaken)
            {
                SetPhotoFromStorage();

                m_ScreenManager.ShowScreen<CustAnalyzeScreen>();
            }
            else
            {
                m_ScreenManager.ShowScreen<CustTakePictureScreen>();
            }
        }

        private void SetPhotoFromStorage()
        {
            m_ScreenManager.AvatarWidget.EnableWebCam(false);
            // The photo is passed to both the screen manager and the avatar widget, with the
            // webcam turned off so the live feed does not replace it.
            m_ScreenManager.PhotoTaken(CustClientPlayerStorage.Instance.PlayerPhoto, 0);
            m_ScreenManager.AvatarWidget.SetPhoto(CustClientPlayerStorage.Instance.PlayerPhoto);
        }

        private void OnFinishedEnter(FSMState fromState)
        {
            D.GameLog("OnFinishedEnter - fromState: " + (fromState != null ? fromState.name : "NONE"));
            // Clears any hold left over from earlier, so the fill starts from zero on entering the
            // finished state.
            m_ButtonHeld = false;
            m_ButtonHeldTimer = 0f;

            m_ScreenManager.ShowScreen<CustFinishScreen>();
		}

        private void OnFinishedUpdate()
        {
            // Holding does nothing unless the finish screen is the active one.
            if (m_ScreenManager.CurrentActiveScreen != m_FinishedScreen.gameObject)
            {
                return;
            }

            if (m_ButtonHeld && m_ClientState.ActionButtonInteractable)
            {
                // While paused the timer stops but the fill is still shown, so progress is frozen
                // rather than lost.
                if (!GenericUI.IsPaused)
                {
                    m_ButtonHeldTimer += Time.deltaTime;
                }

                // With the default 2.5 seconds, holding for 1.25 seconds gives a fill of 0.5.
                var fill = m_ButtonHeldTimer / m_PressButtonDuration;
                m_FillController.SetFill(fill);

                if (fill >= 1f)
                {
                    CustClientSceneContext.Networking.SendEverybodyReady();
                    // Clearing the held flag makes the ready message send once per hold. The next
                    // frame then resets the fill to zero.
                    m_ButtonHeld = false;

                    AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADYEND);
                }
            }
            else
            {
                m_FillController.SetFill(0);
            }
        }

    }
}
