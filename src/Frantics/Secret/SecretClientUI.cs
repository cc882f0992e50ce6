/*
 * Runs the player's side of a secret-mission phone call. The phone rings and vibrates until the
 * player answers, then the fox voice plays while an elapsed-time counter runs, and then a mission
 * text message waits for button presses before the server is told the call is finished. Awake
 * creates four coroutine states that hand over to each other: FOX_CALL, FOX_TALK,
 * WAIT_FOR_ACCEPT_MESSAGE and WAIT_FOR_READ_MESSAGE. The public click handlers reach the running
 * coroutines only through boolean fields that those coroutines check every frame. Server pause
 * events pause both audio handles and also stretch the call's end time.
 */
namespace Frantics.Secret
{
    using Frantics.UI;
    using Frantics.UIClient;
    using GalvoNor;
    using System;
    using System.Collections;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Frantics.Core;
    using LansaRex;
    using LansaRex.BelmeLix;
    using GalvoNor.Audio;
    using TMPro;
    using static Frantics.Core.SecretMissionManager;

    public class SecretClientUI : UIClientGameSpecific, ISecretClientSceneContextInjector
    {
        /// <summary>
        /// FSM states built in Awake, one for each SecretUIClientStates value this UI handles, each
        /// driven by an enter coroutine.
        /// </summary>
        private FSMState m_FoxCallState;
        private FSMState m_FoxTalkState;
        private FSMState m_WaitForAcceptMessageState;
        private FSMState m_WaitForReadMessageState;

        [SerializeField] private RectTransform m_IncomingCallPanel;
        [SerializeField] private RectTransform m_CurrentCallPanel;
        [SerializeField] private RectTransform m_MissionCallPanel;
        [SerializeField] private RectTransform m_MessageBar;
        [SerializeField] private RectTransform m_CallerName;
        [SerializeField] private GameObject m_DialogueViewPrefab;
        private WalkDialogue m_DialogueView;

        [Tooltip("How long does it take for the message bare to move out.")] 
        [SerializeField] private float m_MessageBarMoveOutDuration = 1f;

        [SerializeField] private Animator m_MessageBarAnimator;
        [SerializeField] private Button m_ReadMessageButton;
        [SerializeField] private Button m_AcceptFirstMessageButton;
        [SerializeField] private Button m_AcceptSecondMessageButton;
        [SerializeField] private TMP_Text m_CurrentCallTimeText;

        /// <summary>
        /// Set only by the Clicked handlers and polled by the enter coroutines, which wait on them.
        /// </summary>
        private bool m_HasAcceptedCall = false;
        private bool m_ReadFirstMessage = false;
        private bool m_ReadSecondMessage = false;
        /// <summary>
        /// Mirrors the last pause event so the call timer loop in OnFoxTalkEnter can hold its end
        /// time while the server is paused.
        /// </summary>
        private bool m_ServerIsPaused = false;

        private AudioClipHandle m_FoxAudioClipHandle = null;
        private AudioClipHandle m_RingingPhoneAudioSource = null;

        /// <summary>
        /// Only a starting value: OnFoxTalkEnter replaces it with the fox clip's length, or with 1
        /// second when no handle was returned.
        /// </summary>
        private float durationOfCall = 12.5f;
        [Tooltip("How long should the delay be after a text message is shown, before the accept button shows up (in seconds).")]
        [SerializeField] private float m_DelayBeforeShowingButtons = 1f;
        [Tooltip("Delay for how long to wait for continuing the game after player has accepted the mission.")]
        [SerializeField] private float m_DelayForPlayerMessages = 0.5f;
        [Tooltip("Delay for how long to wait after players having pressed buttons before the animal's text message show up.")]
        [SerializeField] private float m_FinalDelay = 2f;
        
        public WalkDialogue DialogueView { get { return m_DialogueView; } }

        public SecretClientSceneContext SecretClientSceneContext { get; set; }

        /// <summary>
        /// Creates the dialogue view as a child of this object, injects the scene context,
        /// subscribes to pause and disconnect events and builds the states. It then hides every
        /// panel and button so nothing shows until a state turns it on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            GameObject dialogueView = Instantiate(m_DialogueViewPrefab, transform);
            m_DialogueView = dialogueView.GetComponent<WalkDialogue>();

            SecretClientSceneContextInjector.Inject(this, gameObject);
            
            KNEvents.Instance.AddListener<OnServerPauseChangedEvent>(OnServerPausedChanged);
            KNEvents.Instance.AddListener<BaseClientManager.ClientDisconnected>(OnDisconnected);

            m_FoxCallState = CreateCoroutineState(SecretUIClientStates.FOX_CALL, null, OnFoxCallEnter, OnFoxCallExit);
            m_FoxTalkState = CreateCoroutineState(SecretUIClientStates.FOX_TALK, null, OnFoxTalkEnter, OnFoxTalkExit);
            m_WaitForAcceptMessageState = CreateCoroutineState(SecretUIClientStates.WAIT_FOR_ACCEPT_MESSAGE, null, OnWaitForAcceptMessageEnter, OnWaitForAcceptMessageExit);
            m_WaitForReadMessageState = CreateCoroutineState(SecretUIClientStates.WAIT_FOR_READ_MESSAGE, null, OnWaitForReadMessageEnter, OnWaitForReadMessageExit);

            m_IncomingCallPanel.gameObject.SetActive(false);
            m_CurrentCallPanel.gameObject.SetActive(false);
            m_MissionCallPanel.gameObject.SetActive(false);
            m_MessageBar.gameObject.SetActive(false);
            m_DialogueView.gameObject.SetActive(false);
            m_CallerName.gameObject.SetActive(false);
            m_AcceptFirstMessageButton.gameObject.SetActive(false);
            m_AcceptSecondMessageButton.gameObject.SetActive(false);
            m_ReadMessageButton.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Unsubscribes the same two events added in Awake and releases the ringing handle in case
        /// the object is destroyed while the phone is still ringing.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<OnServerPauseChangedEvent>(OnServerPausedChanged);
            KNEvents.Instance.RemoveListener<BaseClientManager.ClientDisconnected>(OnDisconnected);

            StopRinging();
        }

        /// <summary>
        /// Both handles are null-checked because either may already be released, or not yet
        /// created, when the event arrives.
        /// </summary>
        protected virtual void OnServerPausedChanged(OnServerPauseChangedEvent e)
        {
            m_ServerIsPaused = e.Paused;

            if (e.Paused)
            {
                if (m_FoxAudioClipHandle != null)
                {
                    m_FoxAudioClipHandle.Pause();
                }
                if (m_RingingPhoneAudioSource != null)
                {
                    m_RingingPhoneAudioSource.Pause();
                }
            }
            else
            {
                if (m_FoxAudioClipHandle != null)
                {
                    m_FoxAudioClipHandle.UnPause();
                }
                if (m_RingingPhoneAudioSource != null)
                {
                    m_RingingPhoneAudioSource.UnPause();
                }
            }
        }

        /// <summary>
        /// Stops and releases only the fox voice; the ringing handle is left to StopRinging.
        /// </summary>
        private void OnDisconnected(BaseClientManager.ClientDisconnected e)
        {
            if (m_FoxAudioClipHandle != null)
            {
                m_FoxAudioClipHandle.Stop();
                m_FoxAudioClipHandle = AudioClipHandle.ReleaseHandle(m_FoxAudioClipHandle);
            }
        }

        private void StopRinging()
        {
            // Assigns ReleaseHandle's return value back to the field, the same pattern used at
            // every release site in this class.
            m_RingingPhoneAudioSource = AudioClipHandle.ReleaseHandle(m_RingingPhoneAudioSource);
        }


        private IEnumerator OnFoxCallEnter(FSMState fromState)
        {
            m_RingingPhoneAudioSource = AudioHelper.PlayAudio(AudioList.Sounds.SECRET_RINGING_PHONE);
            m_IncomingCallPanel.gameObject.SetActive(true);

            // The first vibration comes one interval after ringing starts. With an interval of 2 s
            // the phone vibrates at about 2 s, 4 s and so on, checked once per frame, until the
            // call is accepted.
            float vibrationTimer = Time.time + SecretRules.Instance.CallVibrationInterval;

            while (!m_HasAcceptedCall)
            {
                if (Time.time > vibrationTimer)
                {
                    Vibration.Vibrate(SecretRules.Instance.CallVibrationDuration, false);
                    vibrationTimer = Time.time + SecretRules.Instance.CallVibrationInterval;
                }

                yield return null;
            }

            // Reached only after ClickedAcceptCall has set m_HasAcceptedCall.
            ChangeState(SecretUIClientStates.FOX_TALK);
        }

        private void OnFoxCallExit(FSMState fromState)
        {
            StopRinging();
        }

        /// <summary>
        /// Swaps the incoming-call panel for the in-call panel and stops the ringing, even though
        /// OnFoxCallExit already does so.
        /// </summary>
        private IEnumerator OnFoxTalkEnter(FSMState toState)
        {
            m_IncomingCallPanel.gameObject.SetActive(false);
            StopRinging();
            m_CurrentCallPanel.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            m_FoxAudioClipHandle = null;

            GlobalAudioManager.PlayConfig pConfig = new GlobalAudioManager.PlayConfig();
            pConfig.SoundID = AudioList.Get(AudioList.Sounds.SECRET_FOX);
            // The clip starts paused so its length can be read first. If the voice line is meant
            // to play on the server, the handle can then be released before the client ever hears
            // it.
            pConfig.StartPaused = true;
            m_FoxAudioClipHandle = AudioHelper.PlayAudio(pConfig);
            
            SecretClientSceneContext.Networking.FoxPhoneCallStarted();

            //set the effective length of the fox call using the audioclip length
            if (m_FoxAudioClipHandle != null)
            {
                durationOfCall = m_FoxAudioClipHandle.ClipLength;
            }
            else
            {
                durationOfCall = 1f;
            }

            // Here the handle is released, but durationOfCall still holds the clip length, so the
            // on-screen timer runs as long as the server's playback.
            if (FranticsSettings.FlowConfig.PlayImportantClientVOOnServer)
            {
                m_FoxAudioClipHandle = AudioClipHandle.ReleaseHandle(m_FoxAudioClipHandle);
            }

            if(m_FoxAudioClipHandle != null)
                m_FoxAudioClipHandle.Play();

            // While paused, endTime moves forward by each frame's deltaTime, so the elapsed value
            // durationOfCall + Time.time - endTime stays fixed. Example: a 10 s clip started at
            // t=100 gives endTime 110. At t=103 the counter shows 3. A 2 s pause pushes endTime to
            // 112, so at t=105 it still shows 3.
            float endTime = Time.time + durationOfCall;
            while (Time.time < endTime)
            {
                if (m_ServerIsPaused)
                {
                    endTime += Time.deltaTime;
                }

                //set the UI text for the timer
                var seconds = durationOfCall + Time.time - endTime;
                // The cast to int drops the fraction, so the counter shows whole seconds.
                m_CurrentCallTimeText.SetNapText(NapLoc.Instance.GetLocalizedTimer(0, (int)seconds, true));

                yield return null;
            }

            if (m_FoxAudioClipHandle != null)
            {
                m_FoxAudioClipHandle = AudioClipHandle.ReleaseHandle(m_FoxAudioClipHandle);
            }

            SecretClientSceneContext.Networking.FoxPhoneCallCompleted();

            AudioHelper.PlayAudio(AudioList.Sounds.SECRET_DISCONNECT_CALL);

            //hide the current call panel UI (reset the fake phonecall UI)
            m_CurrentCallPanel.gameObject.SetActive(false);

            yield return new WaitForSeconds(1.5f);

            // If the target player can't be found, completion is sent right away and every message
            // step is skipped.
            PlayerData targetPlayer = MyNetworkManager.Instance.GetPlayerData(((SecretClientState)m_ClientState).TargetPlayerGuid);

            if (targetPlayer == null)
            {
                SecretClientSceneContext.Networking.SendCallCompleted();
                yield break;
            }

            // ShowMessageBar fills DialogueView.LastFoxTip with the image and text, so the fox
            // entry is appended before it is called.
            m_DialogueView.AppendFoxMessage(String.Empty, null, false);
            ShowMessageBar(targetPlayer.Avatar.AvatarAnimalSticker);

            yield return new WaitForSeconds(m_DelayBeforeShowingButtons);

            ChangeState(SecretUIClientStates.WAIT_FOR_ACCEPT_MESSAGE);
        }

        private void OnFoxTalkExit(FSMState fromState)
        { }

        /// <summary>
        /// Only shows the read button. The state then stays idle until ClickedAcceptMessage changes
        /// it.
        /// </summary>
        private IEnumerator OnWaitForAcceptMessageEnter(FSMState fromState)
        {
            m_ReadMessageButton.gameObject.SetActive(true);

            yield return null;
        }

        private void OnWaitForAcceptMessageExit(FSMState toState)
        {
        }

        /// <summary>
        /// Plays the bar's "Out" animation and waits its configured length before showing the
        /// caller name and dialogue. After a delay it shows the first accept button and waits for
        /// ClickedReadFirstMessage. It then appends the animal's reply and reports the call
        /// complete after m_FinalDelay.
        /// </summary>
        private IEnumerator OnWaitForReadMessageEnter(FSMState fromState)
        {
            m_MessageBarAnimator.SetTrigger("Out");

            yield return new WaitForSeconds(m_MessageBarMoveOutDuration);

            m_CallerName.gameObject.SetActive(true);
            m_DialogueView.gameObject.SetActive(true);
            yield return new WaitForSeconds(m_DelayBeforeShowingButtons);

            m_AcceptFirstMessageButton.gameObject.SetActive(true);

            while (!m_ReadFirstMessage)
            {                
                yield return null;
            }

            yield return new WaitForSeconds(m_DelayForPlayerMessages);
            m_DialogueView.AppendAnimalResponse(string.Empty, null, false);

            yield return new WaitForSeconds(m_FinalDelay);

            SecretClientSceneContext.Networking.SendCallCompleted();
        }

        private void OnWaitForReadMessageExit(FSMState toState)
        {
        }

        /// <summary>
        /// Plays the incoming-message sound and vibrates, then builds the mission text and shows
        /// the bar with its "In" animation.
        /// </summary>
        private void ShowMessageBar(Sprite targetAnimalSprite)
        {
            var player = MyNetworkManager.Instance.GetPlayerData(((SecretClientState)m_ClientState).TargetPlayerGuid);
            m_MissionCallPanel.gameObject.SetActive(true);

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_INCOMING_MESSAGE);
            Vibration.Vibrate(SecretRules.Instance.MessageVibrationDuration, true);

            // The mission type stored as an int is cast to SecretMissionTypes, and the first
            // mission of that type is taken from the rules.
            int misstionType = ((SecretClientState)m_ClientState).MissionType;
            var mission = SecretRules.Instance.Missions
                .Where(x => x.Type == (SecretMissionTypes)misstionType)
                .FirstOrDefault();

            string message = mission.MessageText;

            // For game-specific missions the key is MessageText plus "_" plus the upper-cased next
            // game name. For example "MSG" and "race" look up "MSG_RACE". A null or empty name
            // leaves only the trailing "_".
            if (mission.Type == SecretMissionTypes.GAME_SPECIFIC)
            {
                // NextGameName contains localization key name.
                string missionLoc = ((SecretClientState)m_ClientState).NextGameName;
                if (string.IsNullOrEmpty(missionLoc))
                {
                    missionLoc = string.Empty;
                }

                message += "_" + missionLoc.ToUpper();
                message = message.NapLocalized();
            }
            else
            {
                // Other missions are localized with one argument: the target avatar's name,
                // RTL-fixed, bolded and coloured with the player's avatar colour.
                message = message.NapLocalized(player.Avatar.LocalizedName.NapEnglishRTLFixed().HTMLBold().HTMLColored(player.AvatarColor));
            }

            m_DialogueView.LastFoxTip.SetImage(targetAnimalSprite, mission.ShowImage);
            m_DialogueView.LastFoxTip.SetText(message);
            m_MessageBar.gameObject.SetActive(true);
            m_MessageBarAnimator.SetTrigger("In");
        }

        /// <summary>
        /// Sets the flag that ends the ringing loop in OnFoxCallEnter and tells the server the call
        /// was answered.
        /// </summary>
        public void ClickedAcceptCall()
        {
            m_HasAcceptedCall = true;
            AudioHelper.PlayAudio(AudioList.Sounds.SECRET_CONNECT_CALL);
            SecretClientSceneContext.Networking.AcceptedCall();
        }

        /// <summary>
        /// Moves to WAIT_FOR_READ_MESSAGE first, then hides the read button that
        /// OnWaitForAcceptMessageEnter showed.
        /// </summary>
        public void ClickedAcceptMessage()
        {
            ChangeState(SecretUIClientStates.WAIT_FOR_READ_MESSAGE);
            m_ReadMessageButton.gameObject.SetActive(false);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
        }

        /// <summary>
        /// Releases the wait loop in OnWaitForReadMessageEnter and hides the button so it can't be
        /// pressed twice.
        /// </summary>
        public void ClickedReadFirstMessage()
        {
            m_ReadFirstMessage = true;
            m_AcceptFirstMessageButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the second accept button after setting its flag.
        /// </summary>
        public void ClickedReadSecondMessage()
        {
            m_ReadSecondMessage = true;
            m_AcceptSecondMessageButton.gameObject.SetActive(false);
        }
    }
}
