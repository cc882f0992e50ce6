/*
 * Drives a client settings menu: ClientSettingsButton clicks slide a sub-panel (about, help,
 * calibration or input) in from the right while the main panel slides left, and Back or Escape
 * reverses the slide. A leave-game confirmation pops in with a scale and fade instead. IsAnimating
 * is stored as the inverse of the CanvasGroup's interactable flag, so every tween sets it at the
 * start and clears it on completion, which blocks clicks and Escape mid-transition.
 * m_CurrentOpenPanel records the last sub-panel opened, so OpenMainPanel knows which one to slide
 * out. OnEnable resets the sub-panels, snaps the main panel into place and fades in, and the panel
 * registers with WindowFocusManager while enabled.
 */
using DG.Tweening;
using Frantics.Core;
using Frantics.UIClient;
using LansaRex;
using LansaRex.Build;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    /// <summary>
    /// Awake also fetches a CanvasGroup from this object, which is used both for fading and for
    /// IsAnimating.
    /// </summary>
    [RequireComponent(typeof(LayoutGroup))]
    public class ClientSettingsPanel : MonoBehaviour, ISelectableNavigation
    {
        /// <summary>
        /// Called after the close fade completes; when it is null the panel fades out with no sound
        /// and no callback.
        /// </summary>
        public Action OnClosedClicked;

        [SerializeField] 
        private RectTransform m_BackButton;
        [SerializeField]
        private RectTransform m_CloseButton;
        [SerializeField]
        private TMP_Text m_HeaderText;
        [SerializeField]
        private TMP_Text m_VersionText;

        /// <summary>
        /// Filled once in Awake; GetComponentsInChildren without includeInactive skips buttons that
        /// are inactive at that time.
        /// </summary>
        private ClientSettingsButton[] m_SettingsButtons;

        [SerializeField] 
        private RectTransform m_MainPanel;
        [SerializeField] 
        private RectTransform m_AboutPanel;
        [SerializeField] 
        private RectTransform m_FirstTimeUsePanel;
        [SerializeField]
        private RectTransform m_CalibrationPanel;
        [SerializeField]
        private RectTransform m_InputPanel;
        [SerializeField]
        private RectTransform m_LeaveGamePanel;

        private Vector2 CenterPos => Vector2.zero;
        /// <summary>
        /// One parent-canvas width to the right, just off-screen for a full-width panel; the canvas
        /// is looked up on every read.
        /// </summary>
        private Vector2 RightPos => Vector2.zero + Vector2.right * GetComponentInParent<Canvas>().GetComponent<RectTransform>().rect.width;
        private Vector2 LeftPos => Vector2.zero - Vector2.right * GetComponentInParent<Canvas>().GetComponent<RectTransform>().rect.width;

        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Stays set after returning to the main panel, so it names the last sub-panel shown rather
        /// than the one currently visible.
        /// </summary>
        private RectTransform m_CurrentOpenPanel;
        private const float TransparencyFadeDuration = .15f;
        private const float PanelTransitionDuration = .25f;
        private const float LeaveGameTransitionDuration = .35f;

        private bool m_FirstTimeOpening = true;
        /// <summary>
        /// True means the CanvasGroup is not interactable, so setting it blocks all input on this
        /// panel.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                return !m_CanvasGroup.interactable;
            }

            set
            {
                m_CanvasGroup.interactable = !value;
            }
        }

        private void Awake()
        {
            m_SettingsButtons = transform.GetComponentsInChildren<ClientSettingsButton>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            for (int iButton = 0; iButton < m_SettingsButtons.Length; iButton++)
            {
                ClientSettingsButton b = m_SettingsButtons[iButton];
                // Removing the handler first keeps exactly one subscription even when OnEnable
                // runs again.
                b.OnClicked -= OnClickedSetting; // Remove before adding as we might not remove this event when we disable.
                b.OnClicked += OnClickedSetting;
            }

            // Might be null.
            if (m_AboutPanel != null)
            {
                m_AboutPanel.gameObject.SetActive(false);
            }

            if (m_FirstTimeUsePanel != null)
            {
                m_FirstTimeUsePanel.gameObject.SetActive(false);
            }

            if (m_CalibrationPanel != null)
            {
                m_CalibrationPanel.gameObject.SetActive(false);
            }

            if (m_InputPanel != null)
            {
                m_InputPanel.gameObject.SetActive(false);
            }

            // With skipAnimation the tweens have zero duration. On the first opening
            // m_FirstTimeOpening also suppresses the click sound.
            OpenMainPanel(true);

            // Can be left open when leave is cancelled. Hide it now.
            EnableLeaveGamePanel(false);

            // Input stays blocked until the fade-in completes, which takes
            // TransparencyFadeDuration, 0.15 s.
            IsAnimating = true;
            m_CanvasGroup.alpha = 0f;
            m_CanvasGroup.DOFade(1f, TransparencyFadeDuration).OnComplete(() => IsAnimating = false);

            EnableNavigation();
            WindowFocusManager.Instance.PushFocus(this);
        }
        private void OnDisable()
        {
            WindowFocusManager.Instance.PopFocus(this);
            DisableNavigation();
        }

        public void ClickedClose()
        {
            // Blocks input during the fade-out; the sound and OnClosedClicked run only once it
            // finishes.
            IsAnimating = true;
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.DOFade(0f, TransparencyFadeDuration).OnComplete(() =>
            {
                IsAnimating = false;
                if (OnClosedClicked != null)
                {
                    AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
                    OnClosedClicked();
                }
            });
        }

        private void OnClickedSetting(ClientSettingsButton button)
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            switch (button.Type)
            {
                case ClientSettingsButton.SettingType.DISCONNECT:
                    EnableLeaveGamePanel(true);
                    break;
                case ClientSettingsButton.SettingType.ABOUT:
                    OpenAboutPanel();
                    break;
                case ClientSettingsButton.SettingType.HELP:
                    OpenFirstTimeUsePanel();
                    break;
                case ClientSettingsButton.SettingType.CALIBRATION:
                    OpenCalibrationPanel();
                    break;
                case ClientSettingsButton.SettingType.INPUT_TYPE:
                    OpenInputPanel();
                    break;
            }
        }

        public void OpenMainPanel(bool skipAnimation = false)
        {
            // Places the main panel off-screen left and the current sub-panel at the centre, so
            // both slide from known positions whatever state any interrupted tween left them in.
            m_MainPanel.anchoredPosition = LeftPos;
            
            if (m_CurrentOpenPanel != null)
            {
                m_CurrentOpenPanel.anchoredPosition = CenterPos;
            }

            // Skipped when no sub-page is open, for example when the help panel is unassigned before
            // any sub-page has opened.
            if (m_CurrentOpenPanel != null && m_CurrentOpenPanel == m_FirstTimeUsePanel)
            {
                // Turns off the help panel's off-screen pages before it slides away.
                UIClientFirstTimeUse firstTimeUse = m_FirstTimeUsePanel.GetComponent<UIClientFirstTimeUse>();

                if (firstTimeUse != null)
                {
                    firstTimeUse.DisableOffscreenPanels();
                }
            }

            IsAnimating = true;
            m_BackButton.gameObject.SetActive(false);
            m_MainPanel.gameObject.SetActive(true);

            // Skip first time opening, since the sound is played when the panel opens.
            if (m_FirstTimeOpening)
            {
                m_FirstTimeOpening = false;
            }
            else
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            }
            
            // Both tweens start at time 0 so the panels move together, and the sub-panel is
            // deactivated only once it is off-screen.
            var sequence = DOTween.Sequence();
            if (m_CurrentOpenPanel != null)
            {
                sequence.Insert(0, m_MainPanel.DOAnchorPos(CenterPos, skipAnimation ? 0f : PanelTransitionDuration))
                    .Insert(0, m_CurrentOpenPanel.DOAnchorPos(RightPos, skipAnimation ? 0f : PanelTransitionDuration))
                    .OnComplete(() =>
                    {
                        IsAnimating = false;
                        m_HeaderText.SetNapText("GEN_Settings".NapLocalizedUpper());
                        m_CurrentOpenPanel.gameObject.SetActive(false);
                    });
            }
            else
            {
                sequence.Insert(0, m_MainPanel.DOAnchorPos(CenterPos, skipAnimation ? 0f : PanelTransitionDuration))
                    .OnComplete(() =>
                    {
                        IsAnimating = false;
                        m_HeaderText.SetNapText("GEN_Settings".NapLocalizedUpper());
                    });
            }

            sequence.Play();
        }

        /// <summary>
        /// Begin receives a callback that returns to the main panel when calibration ends; the
        /// panel still opens if the component is missing.
        /// </summary>
        private void OpenCalibrationPanel()
        {
            UIClientSettingsGyroCalibration calibration = m_CalibrationPanel.GetComponent<UIClientSettingsGyroCalibration>();

            if (calibration != null)
            {
                calibration.Begin(() =>
                {
                    OpenMainPanel();
                });
            }

            OpenPanel(m_CalibrationPanel, "SETTINGS_CalibrateGyro_Header");
        }

        private void OpenFirstTimeUsePanel()
        {
            UIClientFirstTimeUse firstTimeUse = m_FirstTimeUsePanel.GetComponent<UIClientFirstTimeUse>();

            if (firstTimeUse != null)
            {
                firstTimeUse.Begin(() =>
                {
                    OpenMainPanel();
                }, false);
            }

            OpenPanel(m_FirstTimeUsePanel, "GEN_Help");
        }

        private void OpenInputPanel()
        {
            UIClientSettingsInput inputPanel = m_InputPanel.GetComponent<UIClientSettingsInput>();

            if (inputPanel != null)
            {
                inputPanel.Begin();
            }

            OpenPanel(m_InputPanel, "GEN_Settings_TiltInput");
        }

        private void OpenAboutPanel()
        {
            // Replaces the version text every time, so the development details below never pile up
            // across openings.
            m_VersionText.SetNapText("GEN_Settings_About_Version".NapLocalized(RuntimeBuildSettings.RuntimeInstance.AppVersion));

            // Dev or QA builds show more information.
            if (RuntimeBuildSettings.RuntimeInstance.IsDevelopment)
            {
                // Appends the device model, operating system, system memory size and preferred
                // language codes after the localized version line.
                m_VersionText.text += "\n'" + SystemInfo.deviceModel + "' - " + SystemInfo.operatingSystem + " - " + SystemInfo.systemMemorySize;
                m_VersionText.text += "\n" + string.Join(",", NapLocale.GetPreferredLangCodes().ToArray());
            }

            OpenPanel(m_AboutPanel, "GEN_Settings_About");
        }

        /// <summary>
        /// The reverse of OpenMainPanel: the main panel goes from centre to left while the new
        /// panel moves from right to centre over PanelTransitionDuration.
        /// </summary>
        private void OpenPanel(RectTransform m_PanelToOpen, string newHeaderTextKey)
        {
            m_CurrentOpenPanel = m_PanelToOpen;
            m_MainPanel.anchoredPosition = CenterPos;
            m_PanelToOpen.anchoredPosition = RightPos;

            IsAnimating = true;
            m_PanelToOpen.gameObject.SetActive(true);

            DOTween.Sequence()
                .Insert(0f, m_MainPanel.DOAnchorPos(LeftPos, PanelTransitionDuration))
                .Insert(0f, m_PanelToOpen.DOAnchorPos(CenterPos, PanelTransitionDuration))
                .OnComplete(() =>
                {
                    IsAnimating = false;
                    // The back button appears only once the slide ends; its active state is how
                    // Update tells that a sub menu is open.
                    m_BackButton.gameObject.SetActive(true);
                    m_MainPanel.gameObject.SetActive(false);
                    m_HeaderText.SetNapText(newHeaderTextKey.NapLocalizedUpper());
                })
                .Play();
        }

        private void Update()
        {
            // Escape is ignored during any animation. Inside a sub menu it returns to the main
            // panel, otherwise it closes the settings.
            if (!IsAnimating && WindowFocusManager.GetKeyDown(transform, KeyCode.Escape))
            {
                // Are we in a sub menu?
                if (m_BackButton.gameObject.activeInHierarchy)
                {
                    OpenMainPanel();
                }
                else
                {
                    ClickedClose();
                }
            }
        }

        /// <summary>
        /// Showing scales the panel from 2 down to 1 with a bounce while fading from 0 to 1. Hiding
        /// only fades from 1 to 0 at scale 1.
        /// </summary>
        public void EnableLeaveGamePanel(bool enable)
        {
            Vector3 initialScale = enable ? Vector3.one * 2f : Vector3.one;
            float initialAlpha = enable ? 0f : 1f;
            Vector3 toScale = Vector3.one;
            float toAlpha = enable ? 1f : 0f;

            m_LeaveGamePanel.gameObject.SetActive(enable);
            CanvasGroup leaveGamePanelGroup = m_LeaveGamePanel.GetComponent<CanvasGroup>();
            m_LeaveGamePanel.localScale = initialScale;
            leaveGamePanelGroup.alpha = initialAlpha;
            IsAnimating = true;

            var sequence = DOTween.Sequence();
            if (enable)
            {
                sequence.Insert(0, m_LeaveGamePanel.DOScale(toScale, LeaveGameTransitionDuration).SetEase(Ease.OutBounce));
            }

            // The sequence completes after its longest tween, so IsAnimating stays set for 0.35 s
            // when showing and 0.15 s when hiding; raycasts follow enable only at that point.
            sequence.Insert(0f, leaveGamePanelGroup.DOFade(toAlpha, TransparencyFadeDuration))
                .OnComplete(() =>
                {
                    IsAnimating = false;
                    leaveGamePanelGroup.blocksRaycasts = enable;
                }).Play();
        }

        public void ClickedLeaveGame()
        {
            MyNetworkManager.Instance.ForceDisconnect(true, false, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
        }

        public void ClickedTermsOfUse()
        {
            D.CoreLog.Invoke("Opening terms of use..", null);
            Application.OpenURL("https://www.publisher.example/en-us/legal/terms-of-use/op/");
        }

        public void ClickedPrivacyPolicy()
        {
            D.CoreLog.Invoke("Opening privacy policy..", null);
            Application.OpenURL("https://www.publisher.example/en-us/legal/terms-of-use/op-privacy-policy/");
        }

        /// <summary>
        /// Hides only the first DISCONNECT button found, and does nothing if Awake has not yet
        /// filled the array.
        /// </summary>
        public void HideLeaveGameButton()
        {
            // Find the button.
            if (m_SettingsButtons != null)
            {
                for (int iButton = 0; iButton < m_SettingsButtons.Length; iButton++)
                {
                    if (m_SettingsButtons[iButton].Type == ClientSettingsButton.SettingType.DISCONNECT)
                    {
                        m_SettingsButtons[iButton].gameObject.SetActive(false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Overridable hooks; OnEnable and OnDisable call them to add and remove this panel's focus
        /// registration.
        /// </summary>
        public virtual void EnableNavigation()
        {
            WindowFocusManager.Instance.PushFocus(this);
        }

        public virtual void DisableNavigation()
        {
            WindowFocusManager.Instance.PopFocus(this);
        }

        /// <summary>
        /// Always reports visible; subclasses can override it.
        /// </summary>
        public virtual bool IsVisible { get { return true; } }
    }
}
