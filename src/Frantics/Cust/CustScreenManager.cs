/*
 * Runs the phone-side customization flow. It holds an ordered array of screen objects, each with
 * an ICustClientScreen component, and shows one at a time by index or by exact type, moving the
 * shared avatar widget to each screen's anchor. Initialize must run before navigation, because it
 * gives each screen its index and this manager and reads which motion sensors exist. While shaking
 * is enabled, Update turns sensor spikes, or a ten-second timeout, into shakes that reach the
 * network and the shape screen. The photo and name are kept here and sent together by
 * ConfirmAvatar.
 */
using Frantics.Avatars;
using Frantics.Core;
using Frantics.PELLERIXGameAnalytics;
using GalvoNor;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Frantics.Cust
{
    public class CustScreenManager : BaseGameObject, ICustClientSceneContextInjector
    {
        public CustClientSceneContext CustClientSceneContext { get; set; }

        public UIPlayerAvatarWidget_Client AvatarWidget
        {
            get { return m_AvatarWidget; }
        }

        //*Gyro and Accelerometer support
        [Header("*Gyro and Accelerometer support")]
        private bool m_HasAccelerometer;
        private bool m_HasGyro;

        /// <summary>
        /// Detection results are kept between frames. The gyro is not read in any frame where the
        /// accelerometer has already detected a shake.
        /// </summary>
        private bool m_DetectedAccelerometer;
        private bool m_DetectedGyro;

        private Vector3 m_Acceleration;
        /// <summary>
        /// Seconds after shaking is enabled before three shakes are sent automatically if none was
        /// detected.
        /// </summary>
        private const float AUTO_UNCRATE_TIME = 10;
        /// <summary>
        /// Time of the last accepted shake. Zero means none yet, which keeps the automatic timeout
        /// armed.
        /// </summary>
        private float m_LastShakeTime;

        [Header("Scene References")]
        [SerializeField]
        private GameObject[] m_Screens;

        [SerializeField]
        private CustProgressBar m_ProgressBar;

        [SerializeField]
        private UIPlayerAvatarWidget_Client m_AvatarWidget;

        [SerializeField]
        private GameObject m_TurnUpSoundOverlay;

        [SerializeField]
        private GameObject m_CameraNotAvailableOverlay;

        [SerializeField]
        private GameObject m_AcceptFoxMessageOverlay;

        [SerializeField]
        private GameObject m_VersionMismatchOverlay;

        /// <summary>
        /// Index into m_Screens of the screen last shown. It is -1 after ShowScreen was asked for a
        /// type that no screen has.
        /// </summary>
        private int m_CurrScreenIdx;
        /// <summary>
        /// Time.time when shaking was last enabled; the automatic timeout counts from here.
        /// </summary>
        private float m_ShakingDetectionStartedTime;

        private bool m_ShakingEnabled;
        private bool m_ServerIsPaused;
        private static bool m_HasShownSoundOverlay = false; // Static so the value persists after Customization is over

        //Values passed on to server
        private Texture2D m_PhotoTex;
        /// <summary>
        /// Setting null replaces the photo with the default selfie picture. OnDisconnected writes
        /// the field directly and so bypasses this fallback.
        /// </summary>
        public Texture2D PhotoTex { 
            get { return m_PhotoTex; }
            set {
                m_PhotoTex = value;

                if (m_PhotoTex == null)
                {
                    Texture2D photo = Resources.Load<Texture2D>("DummyPics/Avatar_Default_Selfie");
                    m_PhotoTex = PictureHelper.MakePicture(photo, 0, false);
                }
            }
        }


        [Header("Shake Configuration")]
        [SerializeField]
        private float m_ShakeMinDetectionAccelThreshold = 4;
        [SerializeField]
        private float m_ShakeMinDetectionGyroThreshold = 4;
        [SerializeField]
        private float m_LastShakeMinDelay = 0.25f; //Seconds

        private string m_AvatarName;
        public string AvatarName { 
            get { return m_AvatarName; }
            set { m_AvatarName = value; }
        }

        public GameObject CurrentActiveScreen
        {
            get { return m_CurrScreenIdx < 0 || m_CurrScreenIdx > m_Screens.Length ? null : m_Screens[m_CurrScreenIdx]; }
        }

        /// <summary>
        /// Time.time before which ShowScreen postpones itself; PhotoTaken sets it.
        /// </summary>
        float m_DelayNextScreenTime;

        protected override void Awake()
        {
            base.Awake();
            CustClientSceneContextInjector.Inject(this, this.gameObject);
            KNEvents.Instance.AddListener<BaseClientManager.ClientDisconnected>(OnDisconnected);
            KNEvents.Instance.AddListener<OnServerPauseChangedEvent>(OnServerPauseChanged);
        }
        /// <summary>
        /// Clearing the photo makes the next PhotoTaken a first take. A zero last-shake time
        /// re-arms the automatic timeout.
        /// </summary>
        private void OnDisconnected(BaseClientManager.ClientDisconnected e)
        {
            m_PhotoTex = null;
            m_ShakingEnabled = false;
            m_LastShakeTime = 0;
        }
        private void OnServerPauseChanged(OnServerPauseChangedEvent e)
        {
            m_ServerIsPaused = e.Paused;
        }

        private void Update()
        {
            // No shake is read while the reconnect overlay is up or while the game or the server
            // is paused.
            if (CustClientSceneContext.ClientUI.HasReconectOverlay)
                return;

            if (TimeManager.Instance.IsPaused || m_ServerIsPaused)
                return;

            if (!m_ShakingEnabled)
                return;

            bool triggerShake = false;
            // Off mobile nothing sets triggerShake, so only the timeout below can advance the
            // shape screen.
            if (Application.isMobilePlatform)
            {
                if (m_HasAccelerometer)
                {
                    m_Acceleration = Input.acceleration;

                    m_DetectedAccelerometer = m_Acceleration.sqrMagnitude > m_ShakeMinDetectionAccelThreshold;
                }
                if (m_HasGyro && !m_DetectedAccelerometer)
                {
                    //Using userAcceleration as gravity is removed
                    m_Acceleration = Input.gyro.userAcceleration;

                    m_DetectedGyro = m_Acceleration.sqrMagnitude > m_ShakeMinDetectionGyroThreshold;
                }

                if (m_DetectedAccelerometer || m_DetectedGyro)
                {
                    // With the 0.25 s default, a spike 0.1 s after the previous accepted shake is
                    // ignored.
                    if(Time.time - m_LastShakeTime > m_LastShakeMinDelay)
                    {
                        string shake = "[SHAKE]Shaken by: ";
                        shake += m_DetectedAccelerometer ? "Accelerometer" : "Gyro";
                        shake += " - at: " + Time.time;

                        triggerShake = true;
                    }
                }
            }

            if (triggerShake)
            {
                m_LastShakeTime = Time.time;

                D.GameLog("Shaken!");
                ShakePerformed();
            }

            // Fires only if no shake was ever accepted and no spike is active now. For example,
            // shaking enabled at t=5 with no movement sends three shakes just after t=15, enough
            // for the shape screen's threshold of 3. Setting m_LastShakeTime stops it from
            // repeating.
            if (!m_DetectedAccelerometer && !m_DetectedGyro && m_LastShakeTime == 0 && Time.time - m_ShakingDetectionStartedTime > AUTO_UNCRATE_TIME)
            {
                m_LastShakeTime = Time.time;
                ShakePerformed();
                ShakePerformed();
                ShakePerformed();
            }
        }

        public void UpdateSelectableAvatars(byte[] claimedAvatarIds)
        {
            GetScreen<CustGetAnimalScreen>().UpdateSelectableAvatars(claimedAvatarIds);
        }

        public void ChosenAvatarResponse(bool wasSelectionValid)
        {
            // The "already taken" message appears only while the animal screen is visible; the
            // screen gets the response either way.
            if (!wasSelectionValid && GetScreen<CustGetAnimalScreen>().gameObject.activeInHierarchy)
                CustClientSceneContext.ClientUI.ShowMessageBar("CUST_C_AlreadyTaken".NapLocalized());

            GetScreen<CustGetAnimalScreen>().ChosenAvatarResponse(wasSelectionValid);
        }
        
        /// <summary>
        /// Matches the exact runtime type, so subclasses of T don't count. Returns null when no
        /// screen matches.
        /// </summary>
        private T GetScreen<T>() where T : ICustClientScreen
        {
            for (int i = 0; i < m_Screens.Length; i++)
            {
                ICustClientScreen screen = m_Screens[i].GetComponent<ICustClientScreen>();
                if (typeof(T) == screen.GetType())
                {
                    return (T)screen;
                }
            }

            return default(T);
        }

        private ICustClientScreen GetScreen(int screenIdx)
        {
            // Unlike ShowScreen, an out-of-range index throws here.
            if (screenIdx < 0 || screenIdx >= m_Screens.Length) throw new Exception("Invalid screen idx: " + screenIdx);

            return m_Screens[screenIdx].GetComponent<ICustClientScreen>();
        }

        public void Initialize()
        {
            // Each screen learns its position in m_Screens, which GoToNextScreen and ClickedGoBack
            // navigate by.
            for(int i = 0; i < m_Screens.Length; i++)
            {
                ICustClientScreen screen = m_Screens[i].GetComponent<ICustClientScreen>();
                screen.ScreenManager = this;
                screen.ScreenIdx = i;
            }

            // Off mobile both sensor flags stay false, so Update never reads the sensors.
            if (Application.isMobilePlatform)
            {
                m_HasGyro = SystemInfo.supportsGyroscope;
                m_HasAccelerometer = SystemInfo.supportsAccelerometer;
            }

            GetScreen<CustGetAnimalScreen>().CreateAvatarButtons();
            AvatarWidget.gameObject.SetActive(true);
        }

        public void HideAllScreens()
        {
            for (int i = 0; i < m_Screens.Length; i++)
            {
                ICustClientScreen screen = m_Screens[i].GetComponent<ICustClientScreen>();
                screen.EnableScreen(false);
            }
        }

        public void ShowScreen<T>() where T : ICustClientScreen
        {
            // If no screen has type T, -1 is passed on. That disables every screen and leaves the
            // avatar widget as it was.
            int screenIdx = -1;
            for (int i = 0; i < m_Screens.Length; i++)
            {
                ICustClientScreen screen = m_Screens[i].GetComponent<ICustClientScreen>();
                if (typeof(T) == screen.GetType())
                {
                    screenIdx = i;
                    break;
                }
            }
            ShowScreen(screenIdx);
        }

        private void ShowScreen(int screenIdx)
        {
            D.GameLog("ShowScreen - idx: " + screenIdx);


            // While the post-photo delay runs, the request is rescheduled for when the delay ends.
            // For example, a call made 0.5 s into a 2.1 s delay runs 1.6 s later.
            if (Time.time < m_DelayNextScreenTime)
            {
                this.StartDelayedAction(() => { ShowScreen(screenIdx); }, m_DelayNextScreenTime - Time.time);
                return;
            }

            if (screenIdx >= m_Screens.Length)
            {
                D.GameError("only " + m_Screens.Length + " exists! Can't open screenIdx " + screenIdx);
                return;
            }

            m_CurrScreenIdx = screenIdx;
            for (int i = 0; i < m_Screens.Length; i++)
            {
                ICustClientScreen screen = m_Screens[i].GetComponent<ICustClientScreen>();
                // Every screen gets EnableScreen, so all others are switched off each time; only
                // the chosen one places the widget.
                screen.EnableScreen(screenIdx == i);
                if (screenIdx == i)
                {
                    if (!screen.ShowAvatarWidget)
                    {
                        AvatarWidget.cachedGameObject.SetActive(false);
                    }
                    else
                    {
                        AvatarWidget.cachedGameObject.SetActive(true);
                        // The widget's scale and anchored position tween over 0.25 s to the chosen
                        // screen's WidgetPosition rect.
                        AvatarWidget.transform.DOScale(screen.WidgetPosition.localScale, 0.25f);
                        AvatarWidget.GetComponent<RectTransform>().DOAnchorPos(screen.WidgetPosition.anchoredPosition, 0.25f);
                    }
                }

            }
        }
        
        public void PhotoTaken(Texture2D photo, float minDelay)
        {
            // A photo already held marks this as a retake, which returns to the confirm screen
            // instead of the analyze screen.
            bool isRetake = (m_PhotoTex != null);

            m_PhotoTex = CustClientPlayerStorage.Instance.PlayerPhoto = photo;
            
            D.NetLog("Send Photo Taken Message");
            CustClientSceneContext.Networking.SendPhotoTaken();

            // Holds back the next screen change until minDelay seconds have passed.
            m_DelayNextScreenTime = Time.time + minDelay;
            if (isRetake)
            {
                ShowScreen<CustConfirmScreen>();
            }
            else
            {
                ShowScreen<CustAnalyzeScreen>();
            }
        }

        public void AnimalChosen()
        {
            AvatarWidget.UpdateRingAvatar(PlayerData.LocalData.AvatarId);
            CustClientSceneContext.ClientUI.TintPlayerColoredElements();
            ShowScreen<CustConfirmScreen>();
        }

        public void SetName(string name)
        {
            bool isRetake = !string.IsNullOrEmpty(m_AvatarName);

            // Stored both here and in the player storage.
            m_AvatarName = CustClientPlayerStorage.Instance.PlayerName = name;
            if (isRetake)
            {
                ShowScreen<CustConfirmScreen>();
            }
            else
            {
                ShowScreen<CustConfirmScreen>();
            }
        }

        public void ConfirmAvatar()
        {
            ((CustClientUI)CustClientSceneContext.ClientUI.SpecificClientUI).ConfirmedAvatar();

            // Sends whatever photo and name are held at this moment.
            CustClientSceneContext.Networking.SendAvatarData(m_PhotoTex, m_AvatarName);

            // Reports the confirmed profile to analytics with the avatar id and the session
            // identifiers.
            WWSGAHelper.SendDeviceConfirmedProfile(m_AvatarName, PlayerData.LocalData.AvatarId, WWSGAHelper.PSSessionIdOnClient, WWSGAHelper.UniqueGameId);
        }

        public void SelectedAvatar(int id)
        {
            D.GameLog("SelectedAvatar - id: " + id);
            // Choosing the avatar already held needs no request and goes straight to confirmation.
            // Any other choice is sent as a byte, so ids must lie in 0 to 255.
            if(id == PlayerData.LocalData.AvatarId)
            {
                ShowScreen<CustConfirmScreen>();
            } else
            {
                CustClientSceneContext.Networking.SelectedAvatar((byte)id);
            }
        }
        
        public void ShakePerformed()
        {
            D.GameLog("ShakePerformed");
            // Each shake is sent to the server, counted by the shape screen and plays the shake
            // sound.
            CustClientSceneContext.Networking.CustomizeAvatar();

            GetScreen<CustShapeScreen>().ShakePerformed();
            AudioHelper.PlayAudio(AudioList.Sounds.CUST_SHAKE);
        }

        public void EnableShaking(bool enable)
        {
            // Repeated calls with the same value do nothing, so the timeout start is not reset.
            if (m_ShakingEnabled == enable)
                return;

            // The gyro is switched on whether shaking is being enabled or disabled.
            Input.gyro.enabled = true;
            D.GameLog("Enabling shake: " + enable);
            m_ShakingEnabled = enable;

            if (enable)
            {
                m_ShakingDetectionStartedTime = Time.time;
            }
        }

        public void GoToNextScreen()
        {
            // At the last screen, m_CurrScreenIdx + 1 equals the length, which ShowScreen rejects
            // with a logged error.
            if (m_CurrScreenIdx >= m_Screens.Length)
                return;

            ShowScreen(m_CurrScreenIdx + 1);
        }

        public void ClickedGoBack()
        {
            int screenToShow = m_CurrScreenIdx - 1;
            // Steps back past screens that aren't navigatable. From index 3, with screen 2 not
            // navigatable and screen 1 navigatable, screen 1 is shown; if none remains, the
            // current screen stays.
            while (screenToShow >= 0 && !GetScreen(screenToShow).IsNavigatable)
                screenToShow--;

            if (screenToShow >= 0)
                ShowScreen(screenToShow);
        }

        public void ShowProgressBar(bool show)
        {
            m_ProgressBar.gameObject.SetActive(show);
        }

        public void ShowTurnUpSoundOverlay()
        {
            // The flag is static, so the overlay appears only the first time per run of the app,
            // even across later customization sessions.
            if(m_HasShownSoundOverlay == false)
            {
                m_TurnUpSoundOverlay.SetActive(true);
            } else
            {
                m_TurnUpSoundOverlay.SetActive(false);
            }

            m_HasShownSoundOverlay = true;
        }

        public void AcceptTurnUpSound()
        {
            m_TurnUpSoundOverlay.SetActive(false);

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);

            // Camera availability is checked only after the sound overlay is dismissed.
            CheckCameraAvailable();
        }

        public void CheckCameraAvailable()
        {
            //If webcam can't be accessed or permission not granted
            bool hasCamera = WebCamTexture.devices.Length > 0 && NapCamAccess.HasCameraAccess(false);
            // Needs both at least one webcam and granted access. This only shows the overlay and
            // never hides it.
            if (hasCamera == false)
            {
                m_CameraNotAvailableOverlay.SetActive(true);
            }
        }

        public void AcceptCameraUnavailable()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            m_CameraNotAvailableOverlay.SetActive(false);


            Texture2D tex = new Texture2D(256, 256);
            tex.name = "CustScreenManager_BlackPictureTex";
            tex.filterMode = FilterMode.Trilinear;

            // 256 × 256 = 65536 pixels. Color32 defaults to all zeros, so setting alpha to 255
            // gives an opaque black picture.
            Color32[] pix = new Color32[65536];
            for (int i = 0; i < pix.Length; i++)
            {
                pix[i].a = 255;
            }
            tex.SetPixels32(pix);
            tex.Apply(false);

            // A zero delay means the next screen isn't held back.
            PhotoTaken(tex, 0);

            m_AvatarWidget.TakePhoto(tex, false);

            D.NetLog("Send Photo Taken Message");
            CustClientSceneContext.Networking.SendPhotoTaken();
        }

        public void ShowAcceptFoxMessageOverlay(bool show = true)
        {
            if (show)
            {
                // Hide toturial UI overlay so that it does not overlap with the Fox Overlay
                D.UILog("Show Accept Fox Message Overlay disabling pause overlay: " + show);
                CustClientSceneContext.ClientUI.SetPauseOverlayVisiable(false);
            }

            // Hiding through this method leaves the pause overlay hidden.
            m_AcceptFoxMessageOverlay.SetActive(show);
        }

        public void HideAcceptFoxMessageOverlay()
        {
            m_AcceptFoxMessageOverlay.SetActive(false);
        }

        public void ShowVersionMismatchOverlay()
        {
            m_VersionMismatchOverlay.SetActive(true);
        }

        public void AcceptVersionMismatch()
        {
            // Accepting a version mismatch disconnects with the GameFullOrNotFound reason.
            MyNetworkManager.Instance.ForceDisconnect(true, false, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
        }
    }
}
