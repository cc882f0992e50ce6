/**
DebugControls

Handles keyboard shortcuts that enable/disable debug stuff while playing. E.g. 
it can be used to speed up time during gameplay or enable the debug UI.
*/

using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using LansaRex;
using LansaRex.Build;
using DG;
using LansaRex.BelmeLix;
using System.Collections.Generic;

namespace Frantics {
    /// <summary>
    /// Kept across scene loads. All shortcut handling in Update runs only in development builds.
    /// </summary>
    public class DebugControls : MonoBehaviour
    {
        /// <summary>
        /// Set by the most recent Awake with no duplicate check, so a later instance replaces the
        /// reference.
        /// </summary>
        public static DebugControls Instance { get { return m_instance; } }
        
        [SerializeField]
        private Camera m_DebugUICamere = null;
        [SerializeField]
        private Text m_DebugText = null;
        [SerializeField]
        private Text m_FpsText   = null;

        /// <summary>
        /// Shown and hidden together with the debug UI camera through EnabledHUD.
        /// </summary>
        [SerializeField]
        private GameObject[] m_HUDObjects;

        /// <summary>
        /// Gates the three keypad time-scale keys only.
        /// </summary>
        public bool timeScaleControl = true;
        /// <summary>
        /// Shown in the FPS text truncated to an int; nothing in this class updates it.
        /// </summary>
        public float GameTimePassed = 0;

        /// <summary>
        /// Language switched to from "en-gb" by the SWITCH_LANG shortcut.
        /// </summary>
        [SerializeField]
        private string m_SwitchLanguage = "es-es";

        private bool m_EnabledHUD = true;

        /// <summary>
        /// Setter only: it stores the flag, then toggles every HUD object and the debug camera.
        /// Reads go through m_EnabledHUD directly.
        /// </summary>
        private bool EnabledHUD {
            set {
                m_EnabledHUD = value;

                foreach (var item in m_HUDObjects)
                    item.SetActive( m_EnabledHUD );

                m_DebugUICamere.enabled = m_EnabledHUD;
            }
        }

        /// <summary>
        /// Smoothed unscaled frame time, seeded at 0.01 s, so the first FPS readings are near 100.
        /// </summary>
        private float m_DeltaTime = 0.01f;
        static DebugControls m_instance = null;

        void Awake() {
            m_instance = this;
            DontDestroyOnLoad(gameObject);

            m_EnabledHUD = RuntimeBuildSettings.RuntimeInstance.IsDevelopment;
            // Overwrites the build-based value, so the HUD always starts hidden. The setter call
            // then actually deactivates the objects and camera.
            m_EnabledHUD = false;
            EnabledHUD = (m_EnabledHUD);
        }


        void Start() {
            RefreshDebugText();
        }


        void Update() {
            // Runs before the development check, so the console is kept hidden in every build
            // while the HUD is off.
            if (!m_EnabledHUD)
                Debug.developerConsoleVisible = false;

            if (!RuntimeBuildSettings.RuntimeInstance.IsDevelopment)
                return;

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.TOGGLE_DEBUG_HUD ))
            {
                EnabledHUD = (!m_EnabledHUD);
                RefreshDebugText();
            }

            if (timeScaleControl && Input.GetKey(KeyCode.KeypadPlus)) {
                // Holding plus eases the scale toward 10 by a deltaTime fraction per frame. For
                // example, scale 1 at deltaTime 0.016 gives 1 + 9 × 0.016 = 1.144. A scale of 0
                // jumps to 0.05. DOTween mirrors each change.
                Time.timeScale = Time.timeScale == 0 ? 0.05f : Mathf.Lerp(Time.timeScale, 10, Time.deltaTime);
                DOTween.timeScale = Time.timeScale;
            }

            if (timeScaleControl && Input.GetKey(KeyCode.KeypadMinus)) {
                // Eases toward 0. Because Time.deltaTime shrinks with the scale, each step gets
                // smaller and the scale never reaches exactly 0.
                Time.timeScale = Mathf.Lerp(Time.timeScale, 0, Time.deltaTime);
                DOTween.timeScale = Time.timeScale;
            }

            if( timeScaleControl && Input.GetKeyDown(KeyCode.Keypad0) ) {
                // Toggles between paused and 1, so any nonzero scale, including a sped-up one,
                // becomes 0.
                Time.timeScale = Time.timeScale == 0 ? 1 : 0;
                DOTween.timeScale = Time.timeScale;
            }
            
            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.TOGGLE_UI ))
            {
                FranticsSettings.FlowConfig.HideAllUI = (!FranticsSettings.FlowConfig.HideAllUI);

                RefreshDebugText();

                // Besides the global flag, the camera named "UICamera" found anywhere under each
                // UIServerGeneric is switched, so hidden UI stops rendering.
                var cams = FindObjectsOfType<Frantics.UIServer.UIServerGeneric>();
                foreach (var cam in cams) {
                    Transform canvasCamera = cam.transform.FindRecursive( "UICamera" );
                    if( canvasCamera != null ) {
                        Camera camera = canvasCamera.GetComponent<Camera>();
                        if( camera != null ) {
                            camera.enabled = !FranticsSettings.FlowConfig.HideAllUI;
                        }    
                    }
                }
            }

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.TOGGLE_FAST_GAME ))
            {
                FranticsSettings.FlowConfig.FastFlow = (!FranticsSettings.FlowConfig.FastFlow);
                RefreshDebugText();
            }

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.RETURN_TO_WRAPPER ))
            {
                // Ends the active level at once: results are computed with 1 before completing it
                // by its level name.
                Frantics.Core.ScoringManager.Instance.ComputeResults(1);
                FlowManager.Instance.CompleteLevel(FlowManager.Instance.GetActiveGame().levelName, null, false);
            }

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.TOGGLE_SOUNDS ))
                AudioListener.volume = AudioListener.volume > 0.50f ? 0 : 1;

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.TOGGLE_ALMOST_PAUSE ))
            {
                float low = 0.00001f, newScale = low;
                // Any scale other than 1 resets to 1; otherwise near-zero. Unlike the keypad keys,
                // this leaves DOTween.timeScale unchanged.
                newScale = Time.timeScale != 1 ? 1 : low;
                Time.timeScale = newScale;
            }

            if (ShortcutController.Instance.IsShortcutPressed( ShortcutController.EShortcuts.SWITCH_LANG ))
            {
                // Any language other than "en-gb" goes back to "en-gb" with subtitles off. From
                // "en-gb" it moves to m_SwitchLanguage with subtitles on.
                if (LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode == "en-gb")
                {
                    ServerPrefs.Instance.SubtitlesEnabled = true;
                    LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode = m_SwitchLanguage;
                }
                else
                {
                    ServerPrefs.Instance.SubtitlesEnabled = false;
                    LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode = "en-gb";
                }
                
                RefreshDebugText();
            }

            // Exponential smoothing with weight 0.15 on unscaled time, so the time scale does not
            // affect FPS. For example, 0.01 blended with a 0.02 s frame gives 0.0115, about 87
            // fps.
            m_DeltaTime = Mathf.Lerp(m_DeltaTime, Time.unscaledDeltaTime, 0.15f);
            float FPS = 1.0f / m_DeltaTime;
            m_FpsText.text = FPS.ToString("F1") + "fps | " + Time.timeScale.ToString("0.00") + " | TP: " + (int)GameTimePassed;
        }
        
        /// <summary>
        /// Builds the status line, such as "UI: On | Fast flow: Off | Lang: en-gb | v…". It is
        /// called after each toggle that changes a shown value.
        /// </summary>
        void RefreshDebugText() {
            string divider = " | ";
            var elements = new List<string>();

            elements.Add( "UI: " + (!FranticsSettings.FlowConfig.HideAllUI ? "On" : "Off") );
            elements.Add( "Fast flow: " + (FranticsSettings.FlowConfig.FastFlow ? "On" : "Off") );
            elements.Add( "Lang: " + LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode );
            elements.Add( "v" + RuntimeBuildSettings.RuntimeInstance.AppVersion );

            m_DebugText.text = string.Join(divider, elements.ToArray() );
        }
    }
}
