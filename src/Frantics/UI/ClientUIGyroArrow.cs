/*
 * Drives two client UI widgets: an arrow that follows tilt readings and a seconds countdown.
 * ClientUIGyroArrow gets gravity data from a KNEvents listener and smooths it against the previous
 * reading. It turns the result into the arrow's rotation, length or offset, and one of three arrow
 * graphics. CountdownUI is started by ShowCountdownWithSeconds or
 * ShowCountdownWithRealtimeSeconds, which set up the visuals and arm a timer that Update advances
 * each frame. Each time the whole-second value changes it shakes the camera, plays a tick sound
 * and, at zero, fires the finished callbacks. In GO style, each end-of-animation event restarts
 * the countdown with one second fewer until it shows the go text.
 */
using Frantics.Core;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    public partial class ClientUIGyroArrow : MonoBehaviour
    {
        /// <summary>
        /// Rotated, and either stretched or shifted, on each gyro update; the arrow visuals are
        /// only changed while this reference is set.
        /// </summary>
        [SerializeField]
        private RectTransform m_ArrowTransform;
        [SerializeField]
        private GameObject m_ZeroArrow;
        [SerializeField]
        private GameObject m_HalfArrow;
        [SerializeField]
        private GameObject m_Arrow;
        /// <summary>
        /// Stays visible in both states; SetEnabled only changes its alpha, 0.63 when enabled and
        /// 0.2 when disabled.
        /// </summary>
        [SerializeField]
        private Image m_Dotted;
        /// <summary>
        /// Fraction of the way the shown vector moves toward each new reading; 1 shows raw
        /// readings, and values near 0 react slowly.
        /// </summary>
        [SerializeField]
        private float m_Smoothness = 0.6f;

        /// <summary>
        /// Clearing one axis zeroes that part of the input. It also switches UpdateArrow from
        /// stretching the arrow to sliding it along the remaining axis.
        /// </summary>
        [SerializeField]
        private bool m_AxisX = true;
        [SerializeField]
        private bool m_AxisY = true;

        /// <summary>
        /// Starts true, so a first SetEnabled(true) changes nothing and only SetEnabled(false)
        /// alters the visuals.
        /// </summary>
        private bool m_IsEnabled = true;

        /// <summary>
        /// Range passed to LerpValue to turn the smoothed magnitude into the arrow's length or
        /// offset.
        /// </summary>
        private Vector2 m_MinMaxRange = new Vector2(0f, 300f);

        private void Awake()
        {
            // Each GyroDataUpdated event raised through KNEvents drives one UpdateArrow call.
            KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdated);
        }

        private void OnGyroUpdated(GenericGyroEvents.GyroDataUpdated e)
        {
            // A disabled axis is fed as 0, so it adds nothing to the angle or magnitude; with only
            // X enabled, (0.4, 0.9) becomes (0.4, 0).
            UpdateArrow(new Vector2(m_AxisX ? e.gyroAxis.gravityX : 0f, m_AxisY ? e.gyroAxis.gravityY : 0f));
        }

        public void SetEnabled(bool enabled)
        {
            // Acts only on a change of state, so repeated calls with the same value leave the
            // objects untouched.
            if (enabled != m_IsEnabled)
            {
                m_ArrowTransform.gameObject.SetActive(enabled);
                m_Dotted.color = enabled? new Color(1f, 1f, 1f, 0.63f) : new Color(1f, 1f, 1f, 0.2f);
                m_IsEnabled = enabled;
            }
        }
        private void UpdateArrow(Vector2 vector)
        {
            // Smooths against the last shown vector: with smoothness 0.6, a jump from (0, 0) to
            // (1, 0) shows (0.6, 0), then (0.84, 0) if the next reading is the same.
            vector = Vector2.Lerp(m_LastVector, vector, m_Smoothness);

            if (m_ArrowTransform != null)
            {
                Vector3 difference = vector;
                // Atan2 gives the angle from +X, and subtracting 90 degrees turns it into a
                // rotation of the arrow's up direction: (1, 0) gives -90 so it points right, (0,
                // 1) gives 0 so it points up.
                float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg - 90f;
                m_ArrowTransform.localRotation = Quaternion.Euler(0, 0, rotationZ);
                float magnitude = vector.magnitude;

                // Single-axis mode slides the arrow instead of stretching it. The offset along
                // each enabled axis is LerpValue of the magnitude with that component's sign, and
                // a disabled axis keeps its current coordinate.
                if (!m_AxisX || !m_AxisY)
                {
                    m_ArrowTransform.anchoredPosition = new Vector2(m_AxisX ? Mathf.Sign(vector.x) * m_MinMaxRange.LerpValue(magnitude) : m_ArrowTransform.anchoredPosition.x, m_AxisY ? Mathf.Sign(vector.y) * m_MinMaxRange.LerpValue(magnitude) : m_ArrowTransform.anchoredPosition.y);
                }
                else
                {
                    // With both axes enabled the width is kept and only the height follows
                    // LerpValue of the magnitude.
                    m_ArrowTransform.sizeDelta = new Vector2(m_ArrowTransform.sizeDelta.x, m_MinMaxRange.LerpValue(magnitude));
                }
                // Magnitude picks the graphic, for example 0.1 shows the zero arrow, 0.5 the half
                // arrow and 0.9 the full arrow.
                m_ZeroArrow.SetActive(magnitude < 0.15f);
                m_HalfArrow.SetActive(magnitude < 0.75f && magnitude > 0.15f);
                m_Arrow.SetActive(magnitude > 0.75f);
            }
            // Stored even without an arrow transform, so smoothing continues from the last
            // computed value.
            m_LastVector = vector;
        }
    }
}

namespace Frantics.UI
{
    /// <summary>
    /// The Animator plays the countdown animations and AnimationCallback reports their end to
    /// EndOfCountdownAnimationLoop, so both must sit on this object.
    /// </summary>
    [RequireComponent(typeof(Animator), typeof(AnimationCallback))]
    public class CountdownUI : MonoBehaviour, Core.ISceneContextInjector
    {
        /// <summary>
        /// CLOCK shows a dial that Update fills; GO shows the seconds as text, with the Animator
        /// replaying once per second.
        /// </summary>
        public enum CountdownStyle
        {
            CLOCK,
            GO
        }
        /// <summary>
        /// ShowCountdown reads its tutorial and game-state flags, so it must be set before a
        /// countdown starts.
        /// </summary>
        public Core.ServerSceneContext SceneContext { get; set; }

        #region Fields

        private AnimationCallback m_AnimationCallback;

        [SerializeField, Header("GO!")]
        private RectTransform m_GoPanel;
        [SerializeField]
        private Image m_GoFrame;
        [SerializeField]
        private TMP_Text m_GoText;

        [SerializeField, Header("Clock")]
        private GameObject m_ClockStyleCountdown;
        [SerializeField]
        private Image m_ClockBG;
        [SerializeField]
        private RectTransform m_ClockNeedle;

        [SerializeField, Header("Header")]
        private GameObject m_Header;
        [SerializeField]
        private Image m_HeaderFrame;
        [SerializeField]
        private TextMeshProUGUI m_HeaderText;

        [SerializeField]
        private CountdownStyle m_Style = CountdownStyle.GO;

        private Animator m_Animator;
        /// <summary>
        /// Whole seconds still to count in GO style, lowered once per finished animation loop.
        /// </summary>
        private int m_SecondsBack;

        /// <summary>
        /// True while Update advances the timer that drives the clock dial, shakes, sounds and the
        /// finished callbacks.
        /// </summary>
        private bool b_NoAnimationTimerActive = false;
        private float m_NoAnimationTimer = 0f;
        private float m_NoAnimationDuration = 0f;
        /// <summary>
        /// Scales Time.deltaTime in Update and sets the Animator speed; it is 1 for a normal
        /// countdown and 1/slowMoFactor for a realtime one.
        /// </summary>
        private float m_TimeMultiplier = 1f;
        [SerializeField]
        private bool b_PlayCountdownSound;

        [SerializeField]
        private bool b_CameraShake = true;

        /// <summary>
        /// Above zero, a countdown waits so that only its last this-many seconds are shown; the
        /// default -1 turns this off.
        /// </summary>
        [SerializeField]
        private float b_ShowCountdownAt = -1f;
        /// <summary>
        /// Last whole-second value handled by CameraShakeAndPlaySound, so effects fire once per
        /// change.
        /// </summary>
        private int m_LastIntVal;

        private float m_ScaleFactor = 1f;

        /// <summary>
        /// Cleared and refilled at the start of each ShowCountdown, and invoked when the
        /// whole-second value reaches 0.
        /// </summary>
        private event Action m_OnFinishedCountdown;
        #endregion

        #region Properties

        private Animator CachedAnimator
        {
            get
            {
                if (!m_Animator)
                {
                    m_Animator = GetComponent<Animator>();
                }

                return m_Animator;
            }
        }

        public bool PlayCountdownSound
        {
            set { b_PlayCountdownSound = value; }
        }

        public bool CameraShake
        {
            set { b_CameraShake = value; }
        }

        public float ShowCountdownAt
        {
            set { b_ShowCountdownAt = value; }
        }

        public float ScaleFactor
        {
            set { m_ScaleFactor = value; }
        }
        #endregion

        #region Unity Methods

        private void Awake()
        {
            this.Inject(gameObject);

            m_AnimationCallback = GetComponent<AnimationCallback>();
            // Each end-of-animation event runs EndOfCountdownAnimationLoop, which moves the GO
            // countdown forward.
            m_AnimationCallback.OnEndOfAnimationEvent.AddListener(EndOfCountdownAnimationLoop);
        }

        private void Update()
        {
            if(b_NoAnimationTimerActive)
            {
                // Scaled by m_TimeMultiplier so a realtime countdown advances at its own rate.
                m_NoAnimationTimer += Time.deltaTime * m_TimeMultiplier;

                switch (m_Style)
                {
                    case CountdownStyle.CLOCK:
                        // The dial fills from 0 to 1 while the needle turns back from 360 to 0
                        // degrees; at 1.5 s of 3 s the fill is 0.5 and the needle sits at 180.
                        float fillAmount = Mathf.Clamp01(m_NoAnimationTimer / m_NoAnimationDuration);
                        m_ClockBG.fillAmount = fillAmount;
                        m_ClockNeedle.localEulerAngles = new Vector3(0f, 0f, (1f - fillAmount) * 360f);

                        // The ceiling keeps each second shown until it has fully passed: with 3 s
                        // and 0.2 s elapsed it is 3. It only becomes 0 once the timer reaches the
                        // duration.
                        int time = Mathf.CeilToInt(m_NoAnimationDuration - m_NoAnimationTimer);
                        CameraShakeAndPlaySound(time);
                        break;

                    case CountdownStyle.GO:
                        int iTime = Mathf.CeilToInt(m_NoAnimationDuration - m_NoAnimationTimer);
                        CameraShakeAndPlaySound(iTime);
                        break;
                }

                // Ends the timer when the duration runs out; the clock object is hidden in both
                // styles, while the GO panel is left to the animation loop.
                if(m_NoAnimationTimer >= m_NoAnimationDuration)
                {
                    b_NoAnimationTimerActive = false;
                    m_NoAnimationTimer = 0;

                    m_ClockStyleCountdown.SetActive(false);
                }
            }
        }
        #endregion Unity Methods

        #region Public Methods

        /// <summary>
        /// With keepAlpha the clock keeps its current transparency and takes only the RGB of the
        /// new color.
        /// </summary>
        public void SetClockColor(Color color, bool keepAlpha = true)
        {
            if(keepAlpha)
            {
                color.a = m_ClockBG.color.a;
            }

            m_ClockBG.color = color;
        }

        public Color GetClockColor()
        {
            return m_ClockBG.color;
        }

        /// <summary>
        /// The object is activated first because coroutines cannot start on an inactive GameObject.
        /// </summary>
        public void ShowCountdownWithSeconds(float duration, CountdownStyle style = CountdownStyle.GO, string titleText = "", bool shake = true, Action onFinishedCountdown = null)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowCountdown(duration, style, titleText, shake, onFinishedCountdown));
        }

        private IEnumerator ShowCountdown(float duration, CountdownStyle style = CountdownStyle.GO, string titleText = "", bool shake = true, Action onFinishedCountdown = null)
        {
            if(b_ShowCountdownAt > 0)
            {
                // A 10 s countdown with b_ShowCountdownAt 3 waits 7 s, then counts down 3.
                yield return new WaitForSeconds(duration - b_ShowCountdownAt);
                duration = b_ShowCountdownAt;
            }

            // In the tutorial, if sabotage is allowed this round, the countdown waits until the
            // sabotage tutorial is no longer showing.
            if (SceneContext.Config.IsTutorial && SceneContext.GameState.CanSabotageInRound) yield return new WaitWhile(() => SceneContext.Tutorial.IsShowingSabotageTutorial);
                
            // Resetting before adding keeps only the callback passed in.
            // EndOfCountdownAnimationLoop passes the current combined delegate back in, so
            // callbacks from AddCountdownFinishedCallback survive its restarts.
            m_OnFinishedCountdown = null;
                
            if (onFinishedCountdown != null)
                m_OnFinishedCountdown += onFinishedCountdown;

            // Resetting the multiplier and animator speed stops a previous realtime countdown's
            // values from carrying into this one.
            b_CameraShake = shake;
            m_TimeMultiplier = 1f;
            CachedAnimator.speed = 1f;

            GetComponent<RectTransform>().localScale = Vector3.one;
            m_ClockStyleCountdown.GetComponent<RectTransform>().localScale = Vector3.one * m_ScaleFactor;
            m_ClockStyleCountdown.gameObject.SetActive(false);
            m_GoPanel.gameObject.SetActive(false);
            m_Header.SetActive(false);

            // Truncated, so 3.7 counts from 3.
            m_SecondsBack = (int)duration;

            if (!string.IsNullOrEmpty(titleText))
            {
                m_HeaderText.SetNapText(titleText.HTMLCapitalized());
                m_HeaderFrame.color = FlowManager.Instance.GetActiveGame().UIColor;

                m_Header.SetActive(true);
            }

            m_Style = style;
            switch (m_Style)
            {
                    case CountdownStyle.CLOCK:
                    GetComponent<RectTransform>().localScale = Vector3.one;
                    m_ClockStyleCountdown.SetActive(true);
                    StartNoAnimationTimer(duration);
                    CachedAnimator.SetTrigger("Show");
                    break;

                    case CountdownStyle.GO:
                    GetComponent<RectTransform>().localScale = Vector3.zero;
                    // The GO panel stays hidden for a one-second countdown unless the timer is
                    // already running, as it is during a restart from the animation loop.
                    m_GoPanel.gameObject.SetActive(m_SecondsBack > 1 || b_NoAnimationTimerActive);
                    m_GoText.SetNapText(m_SecondsBack.ToString());
                    
                    if(FlowManager.Instance)
                    {
                        m_GoFrame.color = FlowManager.Instance.GetActiveGame().UIColor;
                    }

                    StartNoAnimationTimer(duration);
                    CachedAnimator.SetTrigger("StartCountdown");
                    break;
            }
        }

        /// <summary>
        /// Deactivating the GameObject also stops its coroutines, and clearing the flag stops
        /// Update from firing more ticks or callbacks.
        /// </summary>
        public void StopCountdown()
        {
            gameObject.SetActive(false);

            b_NoAnimationTimerActive = false;
        }

        /// <summary>
        /// On a fresh start m_LastIntVal is set above the first whole second, so the first Update
        /// fires it: duration 3 gives 4, then ceil(3 - 0.016) = 3 triggers the shake and the 3
        /// sound. During a running countdown the value is kept, so a restart does not repeat a
        /// second already announced.
        /// </summary>
        private void StartNoAnimationTimer(float duration)
        {
            if (!b_NoAnimationTimerActive)
            {
                m_LastIntVal = (int)(duration + 1.0f);
            }

            b_NoAnimationTimerActive = true;
            m_NoAnimationTimer = 0;
            m_NoAnimationDuration = duration;
        }

        public void AddCountdownFinishedCallback(Action callback)
        {
            m_OnFinishedCountdown += callback;
        }

        public void RemoveCountdownFinishedCallback(Action callback)
        {
            m_OnFinishedCountdown -= callback;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lowers the remaining seconds, then either swaps to the localized go text at 0 or
        /// restarts with the seconds left. It uses the realtime path when the multiplier is not 1.
        /// </summary>
        private void EndOfCountdownAnimationLoop()
        {
            m_GoPanel.gameObject.SetActive(false);

            m_SecondsBack--;

            // On final second
            if(m_Style == CountdownStyle.GO && m_SecondsBack == 0)
            {
                m_GoPanel.gameObject.SetActive(true);
                m_GoText.SetNapText("GEN_TimerGo".NapLocalized());
                CachedAnimator.SetTrigger("StartCountdown");
            }
            // After x seconds go to 0
            else if (m_SecondsBack > 0)
            {
                // 1/m_TimeMultiplier recovers the slowMoFactor of the realtime countdown, for
                // example 200 gives back 0.005.
                if(m_TimeMultiplier == 1f)
                {
                    ShowCountdownWithSeconds(m_SecondsBack, m_Style, "", b_CameraShake, m_OnFinishedCountdown);
                }
                else
                {
                    StartCoroutine(ShowCountdownWithRealtimeSeconds(m_SecondsBack, 1f/m_TimeMultiplier));
                }
            }
        }

        private void CameraShakeAndPlaySound(int secondsValue)
        {
            // Update calls this every frame, but it only acts when the whole-second value changes,
            // giving one shake, sound and callback check per second.
            if(secondsValue != m_LastIntVal)
            {
                m_LastIntVal = secondsValue;
                if (b_CameraShake)
                {
                    KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera() { intensity = 0.1f, duration = 0.5f });
                }
                if (b_PlayCountdownSound)
                {
                    switch (secondsValue)
                    {
                        case 3:
                            AudioHelper.PlayAudio(AudioList.Sounds.GEN_COUNTDOWN_3);
                            break;
                        case 2:
                            AudioHelper.PlayAudio(AudioList.Sounds.GEN_COUNTDOWN_2);
                            break;
                        case 1:
                            AudioHelper.PlayAudio(AudioList.Sounds.GEN_COUNTDOWN_1);
                            break;
                        case 0:
                            AudioHelper.PlayAudio(AudioList.Sounds.GEN_ROUND_START);
                            break;
                        default:
                            break;
                    }
                }
                // The value reaches 0 on the frame the timer runs out, so the finished callbacks
                // fire then.
                if (secondsValue == 0 && m_OnFinishedCountdown != null)
                {
                    m_OnFinishedCountdown.Invoke();
                }
            }
        }

        /// <summary>
        /// Countdown with real-time seconds + animation speed.
        /// </summary>
        public IEnumerator ShowCountdownWithRealtimeSeconds(float duration, float slowMoFactor)
        {
            // Sets up the GO visuals like ShowCountdown, but skips the delayed start, the tutorial
            // wait and the callback reset, so existing finished callbacks still fire.
            m_Style = CountdownStyle.GO;
            b_CameraShake = true;

            // slowMoFactor 0.005 gives a multiplier of 200, applied both to Update's timer and to
            // the Animator speed.
            m_TimeMultiplier = 1f / slowMoFactor;

            GetComponent<RectTransform>().localScale = Vector3.one;

            m_ClockStyleCountdown.GetComponent<RectTransform>().localScale = Vector3.one * m_ScaleFactor;
            m_ClockStyleCountdown.gameObject.SetActive(false);

            m_GoPanel.gameObject.SetActive(false);
            m_Header.SetActive(false);
            m_SecondsBack = (int)duration;

            GetComponent<RectTransform>().localScale = Vector3.zero;
            m_GoPanel.gameObject.SetActive(m_SecondsBack > 1 || b_NoAnimationTimerActive);
            m_GoText.SetNapText(m_SecondsBack.ToString());

            if(FlowManager.Instance)
            {
                m_GoFrame.color = FlowManager.Instance.GetActiveGame().UIColor;
            }

            CachedAnimator.speed = m_TimeMultiplier;
            StartNoAnimationTimer(duration);
            CachedAnimator.SetTrigger("StartCountdown");

            // The countdown itself runs in Update and the animation events; this wait only decides
            // when the coroutine ends.
            yield return new Core.WaitForPlatypusRealtime(duration);
        }

        #endregion

        #region Testing

        [ContextMenu("Test - 5 seconds")]
        private void TestCountdown5Seconds()
        {
            ShowCountdownWithSeconds(5f, m_Style);
        }

        [ContextMenu("Test - 3 seconds realtime")]
        private void TestCountdown3SecondsRealtime()
        {
            // Starts slow motion with the same 0.005 factor that is passed to the countdown.
            Core.TimeManager.Instance.StartSlowMo(0.005f, -1f);
            StartCoroutine(ShowCountdownWithRealtimeSeconds(3, 0.005f));
        }

        [ContextMenu("Test - 3 seconds")]
        private void TestCountdown3Seconds()
        {
            ShowCountdownWithSeconds(3f, m_Style);
        }

        [ContextMenu("Test - 1 seconds")]
        private void TestCountdown1Second()
        {
            ShowCountdownWithSeconds(1f, m_Style);
        }
        #endregion
    }
}
