/*
 * Runs a swipeable first-time tutorial of side-by-side panels, which ends when a calibration
 * widget on the calibration page reports success. Begin resets the flags, stores the completion
 * callback and activates the object; OnEnable lays the panels out and snaps to the first one.
 * Update drags m_MovingTransform horizontally with the first touch, and on release OpenPanel moves
 * to the next, previous or same panel through the TransitionToPanel coroutine. While
 * m_TransitionInProgress or m_CalibrationComplete is set, swipes and panel changes are ignored.
 * After calibration succeeds, a delayed coroutine writes a PlayerPrefs flag and invokes the
 * callback.
 */
using System.Collections;
using Frantics.UI;
using GalvoNor;
using LansaRex;
using UnityEngine;

namespace Frantics.UIClient
{
    public partial class UIClientFirstTimeUse : BaseGameObject, ISelectableNavigation
    {
        [Header("Main Panels")]
        [SerializeField]
        RectTransform[] m_Panels;

        [Header("Page Indicators")]
        [SerializeField]
        GameObject[] m_PageDots;

        /// <summary>
        /// Index into m_Panels, kept within range by OpenPanel; it also selects the lit page dot
        /// and which page-specific updates run.
        /// </summary>
        int m_CurrentActivePanelId;
        float m_TouchStartTime;

        [SerializeField]
        UnityEngine.UI.Image[] m_AnimatedSequenceImages;
        /// <summary>
        /// Index of the image currently shown and the seconds it has been shown, both reset
        /// whenever OpenPanel switches panels.
        /// </summary>
        int m_CurrentActiveImageId;
        float m_CurrentImageDisplayTime;
        [SerializeField]
        CalibrationWidget m_CalibrationWidgetPrefab;
        /// <summary>
        /// Instance created under the last panel in Awake. It is reset on every panel change and
        /// polled every frame on the calibration page.
        /// </summary>
        CalibrationWidget m_CalibrationWidget;

        /// <summary>
        /// Once set, OpenPanel and touch handling stop, and this flag also keeps ProceedWithDelay
        /// from starting twice.
        /// </summary>
        bool m_CalibrationComplete;
        /// <summary>
        /// True while TransitionToPanel runs; OpenPanel calls and swipe input are ignored in the
        /// meantime.
        /// </summary>
        bool m_TransitionInProgress;

        [Header("Transition")]
        [SerializeField]
        RectTransform m_MovingTransform;
        [SerializeField]
        AnimationCurve m_TransitionCurve;

        System.Action m_OnCalibrationDone;

        /// <summary>
        /// True only for a touch whose Began phase was seen while input was being handled. A touch
        /// that began during a transition therefore neither drags nor changes pages.
        /// </summary>
        bool m_CurrentTouchHasStart;

        /// <summary>
        /// Records whether Begin gave this object navigation focus, so that OnDisable removes focus
        /// only in that case.
        /// </summary>
        bool m_IsUsingBackButton = false;

        [Header("Debug")]
        [SerializeField]
        bool m_UseDebugInput;
        [SerializeField]
        GameObject m_DebugSkipButton;

        [Header("Swipe")]
        [SerializeField]
        float m_SwipeFactor = 1;
        /// <summary>
        /// With the default spacing of 1700, a page change needs a drag of more than 1700 × 0.25 =
        /// 425 units.
        /// </summary>
        [SerializeField]
        float m_PageChangeThreshold = 0.25f; //if the drag is > this percentage of a page
        /// <summary>
        /// How far past the first or last panel the container may be dragged.
        /// </summary>
        [SerializeField]
        float m_EndOfRangeBuffer = 200.0f;
        
        [Header("Animated sequence")]
        [SerializeField]
        int m_AnimatedSequencePageId = 1;
        [SerializeField]
        float m_ImageDisplayTime = 3;

        [Header("Calibration")]
        [SerializeField]
        int m_CalibrationPageId = 4;

        /// <summary>
        /// Horizontal distance between neighbouring panel positions, used both for the layout and
        /// for the drag limits.
        /// </summary>
        [SerializeField]
        float m_SpaceBetweenSlides = 1700;

        protected override void Awake()
        {
            base.Awake();

            // Needs at least one panel, because the widget is parented to the last one.
            m_CalibrationWidget = Instantiate(m_CalibrationWidgetPrefab, m_Panels[m_Panels.Length-1]);
            // The debug skip button is shown only off mobile platforms.
            m_DebugSkipButton.SetActive(!Application.isMobilePlatform);
        }

        public void Begin(System.Action whenCalibrationDone, bool enableBackButton)
        {
            Input.gyro.enabled = true;

            // Reactivates every panel, including any that DisableOffscreenPanels switched off.
            for (int i = 0; i < m_Panels.Length; i++)
            {
                m_Panels[i].gameObject.SetActive(true);
            }

            m_OnCalibrationDone = whenCalibrationDone;
            m_CalibrationComplete = false;
            // Cleared here because a transition coroutine stopped by deactivating the object never
            // reaches its own reset.
            m_TransitionInProgress = false;
            // The flags are cleared before this activation because OnEnable calls OpenPanel, which
            // would return early on a stale flag.
            cachedGameObject.SetActive(true);

            m_IsUsingBackButton = enableBackButton;
            if (m_IsUsingBackButton)
            {
                EnableNavigation();
            }
        }

        /// <summary>
        /// Deactivates every panel except the current one; Begin turns them all back on.
        /// </summary>
        public void DisableOffscreenPanels()
        {
            for (int i = 0; i < m_Panels.Length; i++)
            {
                if (i != m_CurrentActivePanelId)
                {
                    m_Panels[i].gameObject.SetActive(false);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Initialize the positioning so panels are setup correctly.
            for (int i = 0; i < m_Panels.Length; i++)
            {
                // Panel i sits at x = i × spacing, so with the default 1700, panel 2 is at 3400.
                m_Panels[i].anchoredPosition = Vector2.zero + Vector2.right*m_SpaceBetweenSlides*i;
            }

            // Snaps to the first panel without animation.
            OpenPanel(0, false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Removes focus only if Begin added it.
            if (m_IsUsingBackButton)
            {
                DisableNavigation();
            }
        }

        public void OpenPanel(int panelId)
        {
            OpenPanel(panelId, true);
        }

        /// <summary>
        /// Ignored during a transition or after calibration. panelId is clamped to [0, Length−1],
        /// so -1 becomes 0 and Length becomes Length−1. The current id updates at once, even when
        /// the animation is still to run. Only a change to a different panel resets the image
        /// sequence and the calibration widget.
        /// </summary>
        public void OpenPanel(int panelId, bool withTransition)
        {
            if (m_TransitionInProgress || m_CalibrationComplete)
            {
                return;
            }

            if (panelId < 0)
            {
                panelId = 0;
            }

            if (panelId >= m_Panels.Length)
            {
                panelId = m_Panels.Length - 1;
            }

            // Compared before m_CurrentActivePanelId is overwritten.
            bool differentPanel = panelId != m_CurrentActivePanelId;

            m_CurrentActivePanelId = panelId;
            
            if (withTransition)
            {
                StartCoroutine(TransitionToPanel(panelId));
            }
            else
            {
                // Snaps the container to the negative of the panel position; for example, panel 2
                // at 3400 gives -3400.
                Vector2 end = -m_Panels[m_CurrentActivePanelId].anchoredPosition;
                m_MovingTransform.anchoredPosition = end;
            }

            // Update page indicators.
            for (int i = 0; i < m_PageDots.Length; i++)
            {
                // Lights only the dot whose index matches the panel; dots with no matching panel
                // stay off.
                m_PageDots[i].SetActive(i == m_CurrentActivePanelId);
            }

            // Reset transition panels, enable first. Disable others.
            if (differentPanel)
            {
                // Init animated panel
                m_CurrentActiveImageId = 0;
                m_CurrentImageDisplayTime = 0;
                // Needs at least one image in m_AnimatedSequenceImages.
                m_AnimatedSequenceImages[0].gameObject.SetActive(true);
                for (int i = 1; i < m_AnimatedSequenceImages.Length; i++)
                {
                    m_AnimatedSequenceImages[i].gameObject.SetActive(false);
                }

                // Reset calibration
                m_CalibrationWidget.Reset();
            }
        }

        /// <summary>
        /// Runs for the time of the curve's last key and uses the curve value at each elapsed
        /// second as the lerp factor from the current position to the target panel's negative
        /// position. With a last key at 0.5 s, for example, it moves over about half a second.
        /// </summary>
        IEnumerator TransitionToPanel(int panelId)
        {
            m_TransitionInProgress = true;

            float startTime = Time.time;
            // Needs at least one key in the transition curve.
            float endTime = Time.time + m_TransitionCurve.keys[m_TransitionCurve.keys.Length-1].time;
            
            Vector2 start =  m_MovingTransform.anchoredPosition;
            Vector2 end = -m_Panels[panelId].anchoredPosition;

            while (Time.time < endTime)
            {
                float t = m_TransitionCurve.Evaluate(Time.time - startTime);

                // Vector2.Lerp clamps t to [0, 1], so curve values outside that range do not
                // overshoot.
                Vector2 position = Vector2.Lerp(start, end, t);

                m_MovingTransform.anchoredPosition = position;

                yield return null;
            }
            
            // The loop exits before the final curve time is evaluated, so the end position is set
            // exactly here.
            m_MovingTransform.anchoredPosition = end;

            m_TransitionInProgress = false;
        }

        void Update()
        {
            Vector2 touch = Vector2.zero;

            bool isTouching = false;
            bool touchStarted = false;
            bool touchEnded = false;

            if (!m_TransitionInProgress && !m_CalibrationComplete)
            {
                // Only the first touch is read.
                touch = (Input.touchCount > 0) ? Input.GetTouch(0).position : Vector2.zero;

                isTouching = Input.touchCount > 0 &&
                             ((Input.GetTouch(0).phase == TouchPhase.Moved) || (Input.GetTouch(0).phase == TouchPhase.Stationary));
                touchStarted = Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began);
                touchEnded = Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended);


                if (touchStarted)
                {
                    m_CurrentTouchHasStart = true;
                }

                // The drag applies the horizontal offset from the touch start, scaled by
                // m_SwipeFactor, to the container position recorded at touch start. The Began
                // frame is skipped because those start values are recorded only at the end of this
                // frame.
                if (!touchStarted && isTouching && m_CurrentTouchHasStart)
                {
                    Vector2 delta = touch - m_TouchStartPosition;

                    delta.y = 0; //Only swipe left/right

                    m_MovingTransform.anchoredPosition = m_MovingTransformTouchStartAnchorPosition + delta*m_SwipeFactor;
                    if (m_MovingTransform.anchoredPosition.x > m_EndOfRangeBuffer)
                    {
                        m_MovingTransform.anchoredPosition = new Vector2(m_EndOfRangeBuffer, m_MovingTransform.anchoredPosition.y);
                    }
                    // Leftmost allowed x; for example, 5 panels with spacing 1700 and buffer 200
                    // give -(4 × 1700) − 200 = -7000.
                    float limit = -(m_Panels.Length - 1) * m_SpaceBetweenSlides - m_EndOfRangeBuffer;
                    if (m_MovingTransform.anchoredPosition.x < limit)
                    {
                        m_MovingTransform.anchoredPosition = new Vector2(limit, m_MovingTransform.anchoredPosition.y);
                    }
                }

                if (touchEnded)
                {
                    // Determine if panel should be changed, and where.
                    if (m_CurrentTouchHasStart)
                    {
                        // Compares the total drag with spacing × threshold. With the defaults, a
                        // drag of -500 passes -425 and opens the next panel, +500 opens the
                        // previous one, and anything in between animates back to the current
                        // panel.
                        if (m_MovingTransform.anchoredPosition.x - m_MovingTransformTouchStartAnchorPosition.x < -m_SpaceBetweenSlides * m_PageChangeThreshold)
                        {
                            OpenPanel(m_CurrentActivePanelId + 1);
                        }
                        else if (m_MovingTransform.anchoredPosition.x - m_MovingTransformTouchStartAnchorPosition.x > m_SpaceBetweenSlides * m_PageChangeThreshold)
                        {
                            OpenPanel(m_CurrentActivePanelId - 1);
                        }
                        else
                        {
                            // Havn't moved enough, stay on current panel.
                            OpenPanel(m_CurrentActivePanelId);
                        }
                    }

                    // Cleared on every release, whether or not the touch was tracked.
                    m_CurrentTouchHasStart = false;
                }


                // Recorded after the drag handling, so the first frame of a touch does not move
                // the container.
                if (touchStarted)
                {
                    m_TouchStartPosition = touch;
                    m_TouchStartTime = Time.time;

                    m_MovingTransformTouchStartAnchorPosition = m_MovingTransform.anchoredPosition;
                }
            }

            // Back button
            if (WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Escape))
            {
                OpenPanel(m_CurrentActivePanelId - 1);
            }

            // Update animated panel
            if (m_CurrentActivePanelId == m_AnimatedSequencePageId)
            {
                // With the default of 3 s, the images switch roughly every 3 s and wrap from the
                // last back to index 0.
                m_CurrentImageDisplayTime += Time.deltaTime;
                if (m_CurrentImageDisplayTime>m_ImageDisplayTime)
                {
                    m_AnimatedSequenceImages[m_CurrentActiveImageId].gameObject.SetActive(false);
                    m_CurrentImageDisplayTime = 0;
                    m_CurrentActiveImageId++;
                    if (m_CurrentActiveImageId >= m_AnimatedSequenceImages.Length)
                    {
                        m_CurrentActiveImageId = 0;
                    }
                    m_AnimatedSequenceImages[m_CurrentActiveImageId].gameObject.SetActive(true);
                }
            }

            // Update calibration...
            if (m_CurrentActivePanelId == m_CalibrationPageId)
            {
                // The first success starts ProceedWithDelay; the flag then blocks any second start
                // and all further panel changes.
                if (m_CalibrationWidget.UpdateCalibration())
                {
                    if (!m_CalibrationComplete)
                    {
                        StartCoroutine(ProceedWithDelay());
                    }
                    m_CalibrationComplete = true;
                }
            }
        }

        private IEnumerator ProceedWithDelay()
        {
            // Waits 3 s before recording completion and calling back.
            yield return new WaitForSeconds(3.0f);

            // DebugSkip writes the same key and value.
            PlayerPrefs.SetInt("HasCompletedInitialGyroTutorial", 1);

            if (m_OnCalibrationDone != null)
            {
                m_OnCalibrationDone();
            }
        }

        /// <summary>
        /// Saves the same PlayerPrefs flag and invokes the callback at once, without setting
        /// m_CalibrationComplete.
        /// </summary>
        public void DebugSkip()
        {
            PlayerPrefs.SetInt("HasCompletedInitialGyroTutorial", 1);

            if (m_OnCalibrationDone != null)
            {
                m_OnCalibrationDone();
            }
        }

        public virtual void EnableNavigation()
        {
            WindowFocusManager.Instance.PushFocus(this);
        }

        public virtual void DisableNavigation()
        {
            WindowFocusManager.Instance.PopFocus(this);
        }

        /// <summary>
        /// Always reports visible.
        /// </summary>
        public virtual bool IsVisible => true;
    }
}
