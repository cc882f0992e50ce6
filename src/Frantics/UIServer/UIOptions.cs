/*
 * Drives the options panel of the server UI. Options-button input in Update shows or hides the
 * panel. Show pauses game time and audio and tweens the window in, and Hide reverses that,
 * restores the earlier selection and saves preferences. Sliders and switch buttons write straight
 * into ServerPrefs, and the volume sliders also set AudioMixer parameters through a decibel
 * conversion based on the mixer levels read in Awake. Network events refresh the IP and hotspot
 * info or close the panel a frame later. All seven button handlers act only while m_IsShown is
 * true, and the panel stays unusable until a RestartFullGameEvent clears m_OptionDisabled.
 */
using DG.Tweening;
using Frantics.Core;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using LansaRex.BelmeLix;
using Frantics;
using Frantics.PELLERIXGameAnalytics;
using Frantics.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Frantics.UIServer
{
    public class UIOptions : SelectableNavigationBase
    {
        /// <summary>
        /// Raised with Visible true near the start of Show and with Visible false at the very end
        /// of Hide.
        /// </summary>
        public class VisibilityChanged : KNBaseEvent
        {
            public bool Visible;
        }

        [SerializeField]
        TextMeshProUGUI m_IPAddressText;

        [SerializeField]
        AudioMixer m_AudioMixer;

        [SerializeField]
        Slider m_MusicSlider;

        [SerializeField]
        Slider m_SFXSlider;

        [SerializeField]
        Slider m_VOSlider;

        [SerializeField]
        Button m_SubtitlesToggle;


        [SerializeField]
        Button m_TutorialToggle;

        [SerializeField]
        Button m_QuickPlayToggle;

        [SerializeField]
        Button m_RestartButton;

        [SerializeField]
        Button m_CreditsButton;

        [SerializeField]
        Button m_HotspotButton;

        [SerializeField]
        Button m_ShowIPButton;

        [SerializeField]
        TMP_Text m_ShowIPButtonText;

        [SerializeField]
        GameObject m_IPPanel;

        [SerializeField]
        ScrollRect m_ScrollRect;

        [SerializeField]
        CanvasGroup m_Background;

        [SerializeField]
        float m_ShowHideYOffset;

        [SerializeField]
        RectTransform m_OptionsWindow;

        [SerializeField]
        float m_ShowHideTime = .2f;

        [SerializeField]
        float m_FlyInDuration = .5f;

        [SerializeField]
        UINetworkInfo m_HotspotInfo;

        /// <summary>
        /// Set by the first instance whose Awake runs; later instances never replace it.
        /// </summary>
        static UIOptions m_Instance = null;
        CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Mixer levels in dB read in Awake; LinearToDecibel treats each one as the level for a
        /// slider value of 1.
        /// </summary>
        float m_MaxMusicVolume;
        float m_MaxAmbientVolume;
        float m_MaxSFXVolume;
        float m_MaxSoundsVolume;
        float m_MaxVOVolume;
        /// <summary>
        /// Multiplier applied to the music slider value, set by SetMusicDuckedVolume; 1 means no
        /// ducking.
        /// </summary>
        float m_DuckMusicVolume = 1;
        readonly string AUDIO_MUSIC_PARAM_NAME = "Menu_Music";
        readonly string AUDIO_SFX_PARAM_NAME = "Menu_SFX"; 
        readonly string AUDIO_VO_PARAM_NAME = "Menu_VO";
        /// <summary>
        /// dB written to a mixer group when its slider is at 0, since Log10(0) has no finite value.
        /// </summary>
        readonly float NO_VOLUME_ATTENUATION = -80;
        /// <summary>
        /// Starts true, so Update keeps the panel closed and reads no input until OnRestartFullGame
        /// clears it.
        /// </summary>
        bool m_OptionDisabled = true;
        private readonly Color MARK_COLOR = Color.red;

        /// <summary>
        /// Slider preview sounds, fetched on the first Show; while they are null, slider changes
        /// play no preview.
        /// </summary>
        private AudioClipHandle m_MusicTest;
        private AudioClipHandle m_SFXTest;
        private AudioClipHandle m_VOTest;

        private AudioClipHandle m_NavSound;
        /// <summary>
        /// Created and played once on the first Show, then kept; Hide replays it, and
        /// OnSelectableSelectedEvent mutes the navigation sound while it plays.
        /// </summary>
        private AudioClipHandle m_ShowSound;

        //UI state
        bool m_IsShown = false;
        bool m_RestartButtonEnabled = false;
        /// <summary>
        /// Game-time stamp of the last accepted restart; for one second after it, Update keeps the
        /// panel hidden and RaiseRestartTheGameEvent ignores presses.
        /// </summary>
        float m_LastRestartPressTimeStamp;
        /// <summary>
        /// Real-time stamp of the last accepted Options/Circle toggle, read by CanShowOrHide.
        /// </summary>
        float m_LastOptionToggleTimeStamp;
        /// <summary>
        /// Selection that was current when Show ran, handed back by Hide.
        /// </summary>
        GameObject m_LastSelection;
        /// <summary>
        /// Per-frame scroll step computed in Update; it keeps its value between frames so it can
        /// decay when inertia is on.
        /// </summary>
        Vector2 m_CurrentScrollSpeed;
        /// <summary>
        /// Whether the IP panel is expanded; Show resets it to false each time the panel opens.
        /// </summary>
        bool m_ShowIP = false;


        public UIOptions()
        {
			
        }

        public static UIOptions Instance
        {
            get { return m_Instance; }
        }

        public bool DisableOption
        {
            get { return m_OptionDisabled; }
            set { m_OptionDisabled = value; }
        }

        /// <summary>
        /// Allows one toggle per half second of real time, so the limit still works while Show has
        /// the game paused.
        /// </summary>
        public bool CanShowOrHide
        {
            get { return Time.realtimeSinceStartup - m_LastOptionToggleTimeStamp > .5f; }
        }

        protected override void Awake()
        {
            base.Awake();

            if (m_Instance == null)
            {
                m_Instance = this;
            }            
            
            m_CanvasGroup = GetComponent<CanvasGroup>();

            // The mixer's current values become the full-volume reference, so they are read here
            // before Start's SetXVolume calls change them.
            m_AudioMixer.GetFloat(AUDIO_MUSIC_PARAM_NAME, out m_MaxMusicVolume);
            m_AudioMixer.GetFloat(AUDIO_SFX_PARAM_NAME, out m_MaxSFXVolume);
            m_AudioMixer.GetFloat(AUDIO_VO_PARAM_NAME, out m_MaxVOVolume);

            // Hotspot start and stop close the panel; IP config changes refresh the IP and hotspot
            // info.
            KNEvents.Instance.AddListener<MyNetworkManager.PS4HotspotStarting>(OnPS4HotspotStarting);
            KNEvents.Instance.AddListener<MyNetworkManager.PS4HotspotStopping>(OnPS4HotspotStopping);
            KNEvents.Instance.AddListener<MyNetworkManager.ServerIPConfigChanged>(OnServerIPConfigChanged);

            KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartFullGame);

            // The restart button stays non-interactable until EnableRestart(true) is called.
            EnableRestart(false);

            // Default to enabled
            EnableHotspot(true);
        }

        public override bool IsVisible
        {
            get
            {
                // Counts as visible only when the base class reports visible and Show has run
                // without a later Hide.
                return base.IsVisible && m_IsShown;
            }
        }
        protected override void Start()
        {
            base.Start();

            // Each child Selectable must carry a MarkSelected component; its selection event
            // updates m_LastSelected for the auto-scroll and plays the navigation sound.
            Selectable[] selectables = GetComponentsInChildren<Selectable>();
            foreach(Selectable sel in selectables)
            {
                MarkSelected marker = sel.gameObject.GetComponent<MarkSelected>();

                marker.SelectableSelectedEvent += OnSelectableSelectedEvent;
            }

            // Listeners are attached before the saved values are assigned below, so assigning a
            // changed value also runs the handlers; the preview handles are still null at this
            // point, so no test sound plays.
            m_MusicSlider.onValueChanged.AddListener(OnMusicSliderValueChanged);
            m_SFXSlider.onValueChanged.AddListener(OnSoundsSliderValueChanged);
            m_VOSlider.onValueChanged.AddListener(OnVOSliderValueChanged);

            m_CreditsButton.onClick.AddListener(PlayTheCredits);
            m_RestartButton.onClick.AddListener(RaiseRestartTheGameEvent);
            m_HotspotButton.onClick.AddListener(OpenHotspotSetup);

            m_SubtitlesToggle.onClick.AddListener(OnSubtitleTogglePressed);
            m_ShowIPButton.onClick.AddListener(OnToggleShowIP);

            m_SubtitlesToggle.GetComponent<SelSwitchButton>().BoolValue = ServerPrefs.Instance.SubtitlesEnabled;
            m_TutorialToggle.onClick.AddListener(OnTutorialTogglePressed);
            
            m_QuickPlayToggle.onClick.AddListener(OnQuickPlayTogglePressed);
            m_QuickPlayToggle.GetComponent<SelSwitchButton>().OnTextKey = "GEN_QuickPlay_Limited";
            m_QuickPlayToggle.GetComponent<SelSwitchButton>().OffTextKey = "GEN_QuickPlay_Full";
            m_QuickPlayToggle.GetComponent<SelSwitchButton>().BoolValue = ServerPrefs.Instance.FastPlay;

            UpdateTutorialButton();

            m_MusicSlider.value = ServerPrefs.Instance.MusicVolume;
            m_SFXSlider.value = ServerPrefs.Instance.SFXVolume;
            m_VOSlider.value = ServerPrefs.Instance.VOVolume;
            
            // The volumes are applied explicitly as well, because assigning a slider the value it
            // already holds raises no change event and would leave the mixer unset.
            SetMusicVolume(ServerPrefs.Instance.MusicVolume);
            SetSFXVolume(ServerPrefs.Instance.SFXVolume);
            SetVOVolume(ServerPrefs.Instance.VOVolume);
            
            // force skips the background and already-hidden checks, so the window starts at the
            // hidden offset with a transparent background.
            Hide(true, true);
            
            DisableNavigation();


        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_MusicTest != null)
                m_MusicTest.Release();

            if(m_SFXTest != null)
                m_SFXTest.Release();

            if(m_VOTest != null)
                m_VOTest.Release();

            // Preferences are saved on disable as well as on every Hide.
            ServerPrefs.Instance.Save();
        }

        void OnPS4HotspotStarting(MyNetworkManager.PS4HotspotStarting e)
        {
            if(m_IsShown)
            {
                // This message might've been dispatched in Update so wait until the next frame to avoid updating the UI in update
                StartCoroutine(HideInNextFrame());
            }
        }

        void OnPS4HotspotStopping(MyNetworkManager.PS4HotspotStopping e)
        {
            if (m_IsShown)
            {
                // This message might've been dispatched in Update so wait until the next frame to avoid updating the UI in Update
                StartCoroutine(HideInNextFrame());
            }
        }

        IEnumerator HideInNextFrame()
        {
            // Hide runs at the end of the current frame, outside the Update that may have
            // dispatched the event.
            yield return new WaitForEndOfFrame();
            Hide();
        }

        void OnServerIPConfigChanged(MyNetworkManager.ServerIPConfigChanged c)
        {
            // The event's address is passed in, so the shown IP comes from the new config rather
            // than from CurrentIpAddress.
            UpdateIPVisibility(c.IPAddress);

            UpdateHotspot();
        }

        void OnRestartFullGame(RestartFullGameEvent e)
        {
            DisableOption = false;
        }

        private void UpdateHotspot()
        {
            // The info widget is shown only when a hotspot Wi-Fi name is set, and it is filled
            // only when shown.
            bool show = !string.IsNullOrEmpty(MyNetworkManager.Instance.HotspotInfo.WifiName);
            m_HotspotInfo.gameObject.SetActive(show);

            if (show)
            {
                m_HotspotInfo.UpdateInfo(MyNetworkManager.Instance.HotspotInfo.IPAddress, MyNetworkManager.Instance.HotspotInfo);
            }
        }

        void Update()
        {
            
            // Any of these closes the panel and skips input: options are disabled, a transition
            // cover is showing, or a restart was pressed less than one second ago.
            if (m_OptionDisabled ||  (TransitionCover.Instance != null && TransitionCover.Instance.IsTransitionCoverShowing) || Time.time - m_LastRestartPressTimeStamp < 1)
            {
                if (m_IsShown)
                    Hide(false);
                return;
            }

            // No toggle input is read while the credits are visible.
            if (UICredits.Instance.IsVisible)
                return;

            // Show or Hide panel
            if (WindowFocusManager.GetKeyDownWithoutModifiers(m_IsShown ? cachedTransform : null, PS4ControllerMap.BUTTON_OPTIONS)
                || (m_IsShown && WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_CIRCLE)))
            {
                // Options toggles the panel and Circle only closes it; while the panel is shown,
                // key checks are scoped to this transform through WindowFocusManager.
                if (CanShowOrHide)
                {
                    m_LastOptionToggleTimeStamp = Time.realtimeSinceStartup;
                    if (m_IsShown)
                        Hide();
                    else
                        Show();
                }
            }

            if (!m_IsShown)
                return;

            // Recomputed every frame while the panel is shown, so the restart button turns
            // non-interactable whenever a scene load is in progress.
            m_RestartButton.interactable = (m_RestartButtonEnabled && !SceneLoader.Instance.IsLoading);
            // Top and bottom edges of the viewport in world y, taken as its position plus or minus
            // half its sizeDelta height.
            float viewHeight = m_ScrollRect.viewport.transform.position.y + m_ScrollRect.viewport.sizeDelta.y / 2;
            float viewBottom = m_ScrollRect.viewport.transform.position.y - m_ScrollRect.viewport.sizeDelta.y / 2;

            if (m_LastSelected == null)
                return;

            ScrollMargin scrollMargin = m_LastSelected.GetComponent<ScrollMargin>();

            // When a ScrollMargin is present, its rect is the one kept in view instead of the
            // selectable's own rect.
            RectTransform selTrans = scrollMargin != null ? scrollMargin.margin : m_LastSelected.GetComponent<RectTransform>();
            // If the rect is above the top edge, scroll up; if it is below the bottom edge, scroll
            // down; the speed is scrollSensitivity in both cases.
            if (selTrans.position.y + selTrans.rect.yMax > viewHeight)
            {
                m_CurrentScrollSpeed = Vector2.up * m_ScrollRect.scrollSensitivity;
            }
            else if (selTrans.position.y + selTrans.rect.yMin < viewBottom)
            {
                m_CurrentScrollSpeed = Vector2.down * m_ScrollRect.scrollSensitivity;
            }
            else if (m_ScrollRect.inertia)
            {
                // Inside the view with inertia on, the speed decays toward 0. For example, with
                // decelerationRate 0.135 at 60 fps it drops by about 0.00225 per frame.
                m_CurrentScrollSpeed = Vector2.up * Mathf.MoveTowards(m_CurrentScrollSpeed.y, 0, Time.unscaledDeltaTime * m_ScrollRect.decelerationRate);
            }
            else
            {
                m_CurrentScrollSpeed = Vector2.zero;
            }

            // The speed is scaled by 1/Screen.height. For example, a speed of 20 on a
            // 1080-pixel-high screen moves normalizedPosition by about 0.0185 per frame.
            m_ScrollRect.normalizedPosition -= 1f / Screen.height * m_CurrentScrollSpeed;            
        }

        public void Show(bool immediately = false)
        {
            // If app is in background, e.g. PS Home, ignore the call
            if(AppRunningInBackground.Instance.IsInBackground)
            {
                return;
            }

            // Calls made while the panel is already open do nothing, so pausing and the focus push
            // happen once per opening.
            if (m_IsShown)
                return;

            KNEvents.Instance.Raise(new VisibilityChanged { Visible = true });

            m_CreditsButton.interactable = !UICredits.Instance.IsVisible;

            // Game time and audio stay paused while the panel is open; Hide unpauses both.
            Frantics.Core.TimeManager.Instance.SetPaused(true);
            Frantics.Core.TimeManager.Instance.SetAudioPaused(true);

            // The IP panel always opens collapsed.
            m_ShowIP = false;
            UpdateIPVisibility();
    
            UpdateHotspot();

            if (immediately)
            {
                m_OptionsWindow.anchoredPosition = Vector2.zero;
            }
            else
            {
                m_OptionsWindow.anchoredPosition = new Vector2(0, m_ShowHideYOffset);
                // The window rises from m_ShowHideYOffset to 0 with an overshooting ease while the
                // background fades in; the audio-paused event is raised only when the fade
                // completes.
                m_OptionsWindow.DOAnchorPosY(0, m_FlyInDuration).SetEase(Ease.OutBack);
                m_Background.DOFade(1, m_ShowHideTime).OnComplete(
                    () =>
                    {
                        KNEvents.Instance.Raise(new TimeManagerAudioPausedStateChanged { Paused = true });
                    } );
            }


            m_CanvasGroup.blocksRaycasts = true;
            m_IsShown = true;

            // Saved before this panel pushes focus, so Hide can restore the earlier selection.
            m_LastSelection = EventSystem.current.currentSelectedGameObject;
            WindowFocusManager.Instance.PushFocus(this);


            WWSGAHelper.SendMenuScreen(this.GetType().ToString());

            // Audio handles are fetched on the first Show and reused after that; the swoosh is
            // both fetched and played here only on that first call.
            if (m_MusicTest == null)
                m_MusicTest = AudioHelper.GetAudio(AudioList.Sounds.GEN_SLIDER_MUSIC);

            if (m_SFXTest == null)
                m_SFXTest = AudioHelper.GetAudio(AudioList.Sounds.GEN_SLIDER_SFX);

            if (m_VOTest == null)
                m_VOTest = AudioHelper.GetAudio(AudioList.Sounds.GEN_SLIDER_VO);

            if (m_ShowSound == null)
                m_ShowSound = AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SWOOSH);

            if (m_NavSound == null)
                m_NavSound = AudioHelper.GetAudio(AudioList.Sounds.GEN_UI_OPTIONS);
        }

        public void Hide(bool immediately = false, bool force = false)
        {
            // force skips both guards; Start uses it to hide a panel that was never shown.
            if(!force)
            {
                // If app is in background, e.g. PS Home, ignore the call
                if(AppRunningInBackground.Instance.IsInBackground)
                {
                    return;
                }

                if (!m_IsShown && !immediately)
                    return;
            }     

            // The swoosh kept from Show also plays on hiding.
            if(m_ShowSound != null)
                m_ShowSound.Play();

            if (m_LastSelection)
                EventSystem.current.SetSelectedGameObject(m_LastSelection);
            m_LastSelection = null;

            // Hide unpauses whenever it gets past the guards, including the forced call from
            // Start.
            Frantics.Core.TimeManager.Instance.SetPaused(false);
            Frantics.Core.TimeManager.Instance.SetAudioPaused(false);

            ServerPrefs.Instance.Save();

            // DOKill stops any running background fade without completing it, so an interrupted
            // fade-in does not raise the paused event after the panel closes.
            m_Background.DOKill();
            if (immediately)
            {
                // An immediate hide places the window at minus the offset, on the opposite side
                // from where Show starts it.
                m_OptionsWindow.anchoredPosition = new Vector2(0, -m_ShowHideYOffset);
                m_Background.DOFade(0, 0);
            }
            else
            {                
                m_OptionsWindow.DOAnchorPosY(-m_ShowHideYOffset, m_FlyInDuration).SetEase(Ease.InBack);
                m_Background.DOFade(0, m_ShowHideTime);
            }
            
            m_CanvasGroup.blocksRaycasts = false;
            m_IsShown = false;

            WindowFocusManager.Instance.PopFocus(this);

            WWSGAHelper.SendSettings();

            KNEvents.Instance.Raise(new VisibilityChanged { Visible = false });
        }

        public void OnMusicSliderValueChanged(float val)
        {
            // Each slider handler stores the value, updates the mixer, then restarts that
            // channel's preview so the new level is heard; none of them check m_IsShown.
            ServerPrefs.Instance.MusicVolume = val;
            SetMusicVolume(val);

            if (m_MusicTest != null)
            {
                if (m_MusicTest.IsPlaying)
                    m_MusicTest.Stop();

                m_MusicTest.Play();
            }
        }

        public void OnSoundsSliderValueChanged(float val)
        {
            ServerPrefs.Instance.SFXVolume = val;
            SetSFXVolume(val);

            if(m_SFXTest != null)
            {
                if (m_SFXTest.IsPlaying)
                    m_SFXTest.Stop();

                m_SFXTest.Play();
            }
        }

        public void OnVOSliderValueChanged(float val)
        {
            ServerPrefs.Instance.VOVolume = val;
            SetVOVolume(val);

            if (m_VOTest != null)
            {
                if (m_VOTest.IsPlaying)
                    m_VOTest.Stop();

                m_VOTest.Play();
            }
        }

        public void OnSubtitleTogglePressed()
        {
            if(m_IsShown)
            {
                if(m_NavSound != null)
                    m_NavSound.Play();

                var val = !ServerPrefs.Instance.SubtitlesEnabled;
                ServerPrefs.Instance.SubtitlesEnabled = val;
                m_SubtitlesToggle.GetComponent<SelSwitchButton>().BoolValue = val;
            }
        }

        public void OnQuickPlayTogglePressed()
        {
            if(m_IsShown)
            {
                if(m_NavSound != null)
                    m_NavSound.Play();

                var quickPlay = !ServerPrefs.Instance.FastPlay;
                ServerPrefs.Instance.FastPlay = quickPlay;
                m_QuickPlayToggle.GetComponent<SelSwitchButton>().BoolValue = quickPlay;
            }
        }

        void OnToggleShowIP()
        {
            if(m_IsShown)
            {
                m_ShowIP = !m_ShowIP;
                UpdateIPVisibility();
            }
        }

        void UpdateIPVisibility(string ip = null)
        {
            // With no argument, the address falls back to the network manager's current IP.
            if (ip == null)
                ip = MyNetworkManager.Instance.CurrentIpAddress;

            if (NapLoc.Instance.IsArabic)
            {
                // For Arabic, the dot-separated parts are reversed, so a.b.c.d is shown as
                // d.c.b.a.
                string[] splitIp = ip.Split('.');
                string[] reverseIp = new string [splitIp.Length];

                for (int i = 0; i < splitIp.Length; ++i)
                    reverseIp[reverseIp.Length -1 -i] = splitIp[i];

                ip = string.Join(".", reverseIp);
            }

            // The button label flips between its Show and Hide keys, and the address text is
            // refreshed whether or not the IP panel is open.
            m_ShowIPButtonText.SetNapText((m_ShowIP ? "GEN_Server_Options_HideIP" : "GEN_Server_Options_ShowIP").NapLocalized());
            m_IPPanel.gameObject.SetActive(m_ShowIP);
            m_IPAddressText.SetNapText(("GEN_IPAddressX".NapLocalized(ip)));
        }

        public void OnTutorialTogglePressed()
        {
            if(m_IsShown)
            {
                if(m_NavSound != null)
                    m_NavSound.Play();

                // Cycles through 0, 1 and 2, then wraps back to 0.
                ServerPrefs.Instance.TutorialMode = (ServerPrefs.Instance.TutorialMode + 1) % 3;// Supporting Off, On and Auto with this
                UpdateTutorialButton();
            }
        }

        void UpdateTutorialButton()
        {
            // At Start the handle is still null, so no sound plays on the first label update.
            if(m_NavSound != null)
                m_NavSound.Play();

            // A mode outside 0 to 2 leaves the label empty.
            string text = string.Empty;

            switch(ServerPrefs.Instance.TutorialMode)
            {
                case 0:
                    text = "GEN_Off".NapLocalized();
                    break;
                case 1:
                    text = "GEN_On".NapLocalized();
                    break;
                case 2:
                    text = "GEN_Auto".NapLocalized();
                    break;
            }

            var button = m_TutorialToggle.GetComponent<SelSwitchButton>();
            // Switches the button from on/off display to a numeric value.
            button.BoolMode = false;
            button.Value = ServerPrefs.Instance.TutorialMode;
            button.Text = text;
        }

        public void RaiseRestartTheGameEvent()
        {
            if(m_IsShown)
            {
                if(m_NavSound != null)
                    m_NavSound.Play();

                // Accepts at most one restart per second of game time; the stamp is set after Hide
                // and the restart request.
                if (Time.time - m_LastRestartPressTimeStamp > 1)
                {
                    // Hiding first unpauses time and audio before the restart begins.
                    Hide();

                    FlowManager.Instance.RestartGame(false);

                    m_LastRestartPressTimeStamp = Time.time;
                }
            }
        }

        void OpenHotspotSetup()
        {
            if (m_IsShown)
            {
                if (m_NavSound != null)
                    m_NavSound.Play();

                UIHotspotSetup.Instance.Show(true);
            }
        }

        public void PlayTheCredits()
        {
            if(m_IsShown)
            {
                if(m_NavSound != null)
                    m_NavSound.Play();

                UICredits.Instance.Show(true);
            }
        }

        public void SetMusicDuckedVolume(float duckLevel)
        {
            // Reapplies music from the current slider position. For example, slider 1 with duck
            // 0.5 sets the mixer about 6.02 dB below the music maximum.
            m_DuckMusicVolume = duckLevel;
            SetMusicVolume(m_MusicSlider.value);
        }

        void SetMusicVolume(float val)
        {
            val *= m_DuckMusicVolume;
            m_AudioMixer.SetFloat(AUDIO_MUSIC_PARAM_NAME, LinearToDecibel(val, m_MaxMusicVolume));
        }

        void SetSFXVolume(float val)
        {
            m_AudioMixer.SetFloat(AUDIO_SFX_PARAM_NAME, LinearToDecibel(val, m_MaxSFXVolume));
        }

        void SetVOVolume(float val)
        {
            m_AudioMixer.SetFloat(AUDIO_VO_PARAM_NAME, LinearToDecibel(val, m_MaxVOVolume));
        }

        /// <summary>
        /// Converts a linear gain to dB relative to baseVal. For example, 1 gives baseVal, 0.5
        /// gives baseVal minus 6.02, and 0 gives -80.
        /// </summary>
        float LinearToDecibel(float linear, float baseVal)
        {
            float dB;
            if (linear != 0)
            {
                dB = 20.0f * Mathf.Log10(linear) + baseVal;
            }
            else
            {
                dB = NO_VOLUME_ATTENUATION;
            }
            return dB;
        }

        void OnSelectableSelectedEvent(Selectable sel)
        {
            // The navigation sound is muted while the swoosh is still playing, so opening the
            // panel does not play both sounds.
            if(m_ShowSound != null && !m_ShowSound.IsPlaying && m_NavSound != null)
                m_NavSound.Play();

            // Updates m_LastSelected, which the auto-scroll in Update keeps in view.
            m_LastSelected = sel.gameObject;
        }

        public void EnableRestart(bool enabled)
        {
            m_RestartButtonEnabled = enabled;
            // Update also recomputes this every frame while the panel is shown.
            m_RestartButton.interactable = (m_RestartButtonEnabled && !SceneLoader.Instance.IsLoading);
        }

        public void EnableHotspot(bool enabled)
        {
            // Awake sets this to true by default.
            m_HotspotButton.interactable = enabled;
        }
    }
}
