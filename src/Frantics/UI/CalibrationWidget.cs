/*
 * Runs a gyro-based neutral-position calibration in which the player holds the device so an
 * indicator sits centred on a target for m_NeutralDuration seconds. The owner calls
 * UpdateCalibration each frame. Each call averages the last three gyro readings, moves the
 * indicator, picks a vibration pattern by distance from centre, and fills the ring while the
 * indicator is centred. Leaving centre resets progress. Once the fill completes, the widget shows
 * its completion animation and keeps returning true. A client pause event stops the centred sound
 * and makes updates return false, and disabling the widget or losing focus cancels vibration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;
using GalvoNor.Audio;
using static Frantics.UIClient.UIClientGeneric;

namespace Frantics.UI
{
    public class CalibrationWidget : BaseGameObject
    {
        [SerializeField]
        bool m_Is2D = false;
        [SerializeField]
        bool m_VibrateOnServerPaused = true;
        [SerializeField]
        GameObject m_CalibrationHolder;
        [SerializeField]
        RectTransform m_Indicator;
        [SerializeField]
        RectTransform m_Target;
        [SerializeField]
        Animator m_CalibrationCompleteAnimator;
        [SerializeField]
        float m_RingScaleOnSuccess;
        [SerializeField]
        Image m_FillImage;
        [SerializeField]
        GameObject m_ArrowsParent;
        /// <summary>
        /// Scales the averaged gyro input into indicator units. With the default 400, an x input of
        /// 0.5 places the indicator 200 units to the right.
        /// </summary>
        [SerializeField]
        float m_IndicatorRange = 400.0f;
        /// <summary>
        /// Pattern values passed to Vibration.Vibrate with repeat index 0. The fast pattern is used
        /// farthest from centre and the slow one nearest to it.
        /// </summary>
        [SerializeField]
        long[] m_GyroVibrationPatternFast = { 80, 80 };
        [SerializeField]
        long[] m_GyroVibrationPatternMedium = { 200, 100 };
        [SerializeField]
        long[] m_GyroVibrationPatternSlow = { 500, 100 };

        /// <summary>
        /// The setter lets CalibrateUI choose at runtime whether vibration continues while the
        /// server is paused or in the background.
        /// </summary>
        public bool VibrateOnServerPaused
        {
            get { return m_VibrateOnServerPaused; }
            set { m_VibrateOnServerPaused = value; }
        }

        [SerializeField]
        float m_NeutralDuration = 2.0f;
        /// <summary>
        /// Seconds spent continuously centred. It resets whenever the indicator leaves centre.
        /// </summary>
        float m_NeutralTime;

        Image[] m_Arrows;
        /// <summary>
        /// The last vibration step, 0 to 3, so a pattern is restarted only when the step changes.
        /// </summary>
        int m_LastVibrationStep;

        bool m_DidCompleteCalibration;

        AudioClipHandle m_CorrectAudio;

        /// <summary>
        /// Rolling window holding at most three recent readings.
        /// </summary>
        List<Vector2> m_InputHistory = new List<Vector2>();
        bool m_IsPaused = false;

        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<ClientPauseEvent>(SetPaused);
        }

        void SetPaused(ClientPauseEvent e)
        {
            m_IsPaused = e.Paused;
            // Pausing or unpausing stops the centred sound if it is playing. The handle is kept,
            // not released.
            if (m_CorrectAudio != null)
            {
                if (m_CorrectAudio.IsPlaying)
                {
                    m_CorrectAudio.Stop();
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_CalibrationHolder.SetActive(true);
            m_CalibrationCompleteAnimator.gameObject.SetActive(false);

            m_NeutralTime = 0.0f;
            m_DidCompleteCalibration = false;

            // Arrow images are collected again on each enable, inactive children included, and
            // both Reset and UpdateCalibration use this array.
            m_Arrows = m_ArrowsParent.GetComponentsInChildren<Image>(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Stops and releases the audio handle and clears the reference, so the next centred
            // frame requests a fresh one.
            if (m_CorrectAudio != null)
            {
                m_CorrectAudio.Stop();
                AudioClipHandle.ReleaseHandle(m_CorrectAudio);
                m_CorrectAudio = null;
            }

            Vibration.Cancel();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                Vibration.Cancel();
            }
        }

         /// <summary>
         /// Returns the visuals to their starting state: empty fill, transparent arrows, indicator
         /// centred, vibration and centred sound stopped. It leaves m_DidCompleteCalibration and
         /// the input history as they are.
         /// </summary>
         public void Reset()
        {
            m_CalibrationHolder.SetActive(true);
            m_NeutralTime = 0.0f;
            m_FillImage.fillAmount = 0.0f;
            for (int i = 0; i < m_Arrows.Length; i++)
            {
                var col = m_Arrows[i].color;
                col.a = 0.0f;
                m_Arrows[i].color = col;
            }

            m_Indicator.anchoredPosition = Vector2.zero;
            Vibration.Cancel();
            if (m_CorrectAudio != null)
            {
                m_CorrectAudio.Stop();
                AudioClipHandle.ReleaseHandle(m_CorrectAudio);
                m_CorrectAudio = null;
            }
        }

        public bool UpdateCalibration()
        {
            // While paused, vibration stops, no progress is made, and the method returns false
            // even after calibration has completed.
            if (m_IsPaused)
            {
                Vibration.Cancel();
                return false;
            }

            if (!m_DidCompleteCalibration)
            {
                Vector3 rawInputs = GenericGyro.GetAdjustedGyroInput(m_Is2D);
                Vector2 rawInputs2d = new Vector2(rawInputs.x, rawInputs.y);

                // Store input history so that inputs are more stable
                m_InputHistory.Add(rawInputs2d);
                // Keeps only the three newest readings. For example, 0.3, 0.0 and 0.0 on one axis
                // average to 0.1.
                while (m_InputHistory.Count > 3) { m_InputHistory.RemoveAt(0); }

                Vector2 averageInputs = Vector2.zero;
                for (int i = 0; i < m_InputHistory.Count; i++)
                {
                    averageInputs += m_InputHistory[i];
                }

                // The count is at least 1 here because a reading was just added, so the division
                // is always defined.
                rawInputs2d = averageInputs / (float)m_InputHistory.Count;

                for (int i = 0; i < m_Arrows.Length; i++)
                {
                    var col = m_Arrows[i].color;
                    // All arrows fade together, with alpha going 0 to 1 to 0 over every two
                    // seconds of game time.
                    col.a = Mathf.PingPong(Time.time, 1.0f);
                    m_Arrows[i].color = col;
                }
                // Uses the length of the averaged input, so tilt on either axis counts.
                UpdateVibrationFeedback(rawInputs2d.magnitude);

                Vector2 pos = new Vector2(rawInputs2d.x * m_IndicatorRange, rawInputs2d.y * m_IndicatorRange);
                m_Indicator.anchoredPosition = pos;

                // Centred means both axes are under 0.01 after scaling. With the default range of
                // 400, that is an input under 0.000025 per axis.
                if (Mathf.Abs(pos.x) < 0.01f && Mathf.Abs(pos.y) < 0.01f)
                {
                    // Starts the centred sound only when none is playing, so it is not restarted
                    // every frame.
                    if (m_CorrectAudio == null || !m_CorrectAudio.IsPlaying)
                    {
                        m_CorrectAudio = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADY);
                    }
                    
                    m_Target.localScale = Vector3.one * m_RingScaleOnSuccess;
                    m_ArrowsParent.SetActive(false);

                    m_NeutralTime += Time.deltaTime;
                    // Progress fraction. With the default 2 seconds, 0.5 seconds centred gives a
                    // quarter-filled ring.
                    float neutralNormal = Mathf.Clamp01(m_NeutralTime / m_NeutralDuration);
                    m_FillImage.fillAmount = neutralNormal;
                    // Completion is latched. Later calls take the outer else branch and hold the
                    // finished visuals.
                    if (neutralNormal >= 1.0f)
                    {
                        m_CalibrationHolder.SetActive(false);
                        m_DidCompleteCalibration = true;
                        m_CalibrationCompleteAnimator.gameObject.SetActive(true);

                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_NEUTRALPOSITIONDONE);
                    }
                }
                else
                {
                    if (m_CorrectAudio != null)
                    {
                        if (m_CorrectAudio.IsPlaying)
                        {
                            m_CorrectAudio.Stop();
                        }
                    }
                    
                    m_Target.localScale = Vector3.one;
                    m_ArrowsParent.SetActive(true);

                    // A single frame off centre drops all accumulated progress.
                    m_NeutralTime = 0.0f;
                    m_FillImage.fillAmount = 0.0f;
                }
            }
            else
            {
                // After completion the centred sound is stopped but not released.
                if (m_CorrectAudio != null)
                {
                    if (m_CorrectAudio.IsPlaying)
                    {
                        m_CorrectAudio.Stop();
                    }
                }
                
                m_Target.localScale = Vector3.one * m_RingScaleOnSuccess;
                m_ArrowsParent.SetActive(false);
                m_FillImage.fillAmount = 1.0f;
            }

            // Returns true on every unpaused call after completion, which is why CalibrateUI keeps
            // its own sent flag.
            return m_DidCompleteCalibration;
        }

        void UpdateVibrationFeedback(float inputMagnitude)
        {
            // When vibrating during a server pause is off, a paused or backgrounded server cancels
            // vibration and returns before the step is recorded.
            if (!m_VibrateOnServerPaused)
            {
                if (VibrationManager.Instance.IsServerInBackground || VibrationManager.Instance.IsServerPaused)
                {
                    Vibration.Cancel();
                    return;
                }
            }

            // Steps by magnitude: above 0.75 gives 3, above 0.5 gives 2, any positive value gives
            // 1, and exactly zero gives 0. For example, 0.6 gives step 2 and the medium pattern.
            int curStep = 0;
            if (inputMagnitude > 0.75f)
            {
                curStep = 3;
            }
            else if (inputMagnitude > 0.5f)
            {
                curStep = 2;
            }
            else if (inputMagnitude > 0.0f)
            {
                curStep = 1;
            }

            // Vibration is cancelled and restarted only when the step changes, so a running
            // pattern continues across frames. A change to step 0 only cancels.
            if (curStep != m_LastVibrationStep)
            {
                Vibration.Cancel();
                if (curStep == 1)
                {
                    Vibration.Vibrate(m_GyroVibrationPatternSlow, 0);
                }
                else if (curStep == 2)
                {
                    Vibration.Vibrate(m_GyroVibrationPatternMedium, 0);
                }
                else if (curStep == 3)
                {
                    Vibration.Vibrate(m_GyroVibrationPatternFast, 0);
                }
            }

            m_LastVibrationStep = curStep;
        }
    }
}
