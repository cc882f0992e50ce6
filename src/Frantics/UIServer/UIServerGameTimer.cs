/// <summary>
/// UI Server game timer.
/// Display how long time is left of a mg.
/// 
/// Add's functionallity to:
/// - UIServerGame 
/// </summary>

namespace Frantics.UIServer
{
    using UnityEngine;
    using LansaRex.BelmeLix;
    using System;
    using TMPro;
    using Frantics.Core;


    /// <summary>
    /// Visibility is driven through the required CanvasGroup, not by deactivating the object.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class UIServerGameTimer : MonoBehaviour, ISceneContextInjector
    {
        private CanvasGroup m_Group;
        [SerializeField] TMP_Text m_NormalTimerText;
        [SerializeField] TMP_Text m_WarningTimerText;
        [SerializeField] int DBG_TestSeconds = 0;
        bool m_IsShowing;

        public ServerSceneContext SceneContext{ get; set; }

        Animator m_NormalTimerTextAnim;
        Animator m_WarningTimerTextAnim;
        /// <summary>
        /// Last value seen by Update. Because of it, UpdateTimeLeft runs only when the whole-second
        /// count changes, so its bounce and sounds play once per change.
        /// </summary>
        int m_LastSeconds;

        Animator m_Animator;


        public bool IsShowing
        {
            get
            {
                return m_IsShowing;
            }
        }

        private void Awake()
        {
            m_Group = GetComponent<CanvasGroup>();
            m_NormalTimerTextAnim = m_NormalTimerText.GetComponent<Animator>();
            m_WarningTimerTextAnim = m_WarningTimerText.GetComponent<Animator>();
            m_Animator = GetComponent<Animator>();
        }

        void Start()
        {
            // Inject runs here, before the timer can be shown. Update and ShowGameTimer(true) both
            // read SceneContext.GameState.
            this.Inject(gameObject);

            ShowGameTimer(false);
        }

        private void Update()
        {
            if (!m_IsShowing) 
                return;
        
            int seconds = SceneContext.GameState.GameTimeLeft;
            if (seconds != m_LastSeconds)
            {
                UpdateTimeLeft(seconds);
            }
            m_LastSeconds = seconds;
        }

        public void ShowGameTimer(bool show)
        {
            m_IsShowing = show;

            // Alpha 0, with raycasts and interaction off, hides the timer while the object stays
            // active.
            m_Group.alpha = (show) ? 1f : 0f;
            m_Group.blocksRaycasts = show;
            m_Group.interactable = show;

            m_NormalTimerText.SetNapText(string.Empty);
            m_WarningTimerText.SetNapText(string.Empty);

            // Showing renders the current time at once instead of waiting for the next change.
            if (m_IsShowing)
            {
                UpdateTimeLeft(SceneContext.GameState.GameTimeLeft);
            }
        }

        public void UpdateTimeLeft(int seconds)
        {
            // Negative values are clamped to 0, so the time-up branch handles anything past zero.
            seconds = Mathf.Clamp(seconds, 0, int.MaxValue);

            // Both texts are cleared so only the one filled below is visible.
            m_NormalTimerText.SetNapText(string.Empty);
            m_WarningTimerText.SetNapText(string.Empty);

            TimeSpan time = TimeSpan.FromSeconds(seconds);

            // Above 10 seconds the normal text shows minutes and seconds; for example, 75 gives
            // TimeSpan Minutes 1 and Seconds 15. From 10 down, the warning text shows the bare
            // count.
            if (seconds > 10)
            {
                m_NormalTimerText.SetNapText(NapLoc.Instance.GetLocalizedTimer(time.Minutes, time.Seconds, false));
                

            }
            else
            {
                m_WarningTimerText.SetNapText(seconds.ToString());
                // The bounce and sounds play only if the warning text has an Animator. From 10 to
                // 4 the warning sound plays, from 3 to 1 the per-second sound, and at 0 the
                // time-up sound.
                if (m_WarningTimerTextAnim != null)
                {
                    m_WarningTimerTextAnim.Play("Bounce");

                    if (seconds > 3)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_WARN);
                    }
                    else if (seconds > 0)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_WARN_SEC);
                    }
                    else
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_TIME_UP);
                    }
                }                
            }
        }

        // Intro and outro actions.
        public void MoveToCenter()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_MOVETOCENTER);
            m_Animator.Play("MoveToCenter");
        }

        public void MoveBack()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_MOVETOBACK);
            m_Animator.Play("MoveToCorner");
        }

        /// <summary>
        /// Plays only the centered sound and does not change the animator state.
        /// </summary>
        public void OnMovedToCenter()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_CENTERED);
        }
    }
}
