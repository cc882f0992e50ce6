/*
 * Shakes the camera by moving this module's transform to a random offset on every update. The
 * offset's length is the intensity times a damping curve evaluated over elapsed time. Loading the
 * module resets the timer, so each load replays the shake from the start. The timer stops
 * advancing while TimeManager reports a pause. The three values can come from the inspector, from
 * Initialise or InitialiseDefault, or from LoadSettings, and GetCurrentSettings packs them back
 * up.
 */
using Frantics.Core;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class CameraShakeModule : BaseAdditiveCameraModule
    {
        public float Duration { get { return m_Duration; } }
        private float m_Timer;

        [SerializeField]
        private float m_Duration = 1.0f;
        [SerializeField]
        private float m_Intensity = 1.0f;
        [SerializeField]
        private AnimationCurve m_DampingCurve =
            AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            return new CameraShakeModuleSettings()
            {
                duration = Duration,
                intensity = m_Intensity,
                dampingCurve = m_DampingCurve
            };
        }

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            var settings_ = (CameraShakeModuleSettings)settings;

            m_Intensity = settings_.intensity;
            m_Duration = settings_.duration;
            m_DampingCurve = settings_.dampingCurve;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            m_Timer = 0.0f;
        }

        public override void UpdateModule()
        {
            base.UpdateModule();

            if (TimeManager.Instance.IsPaused) { return; }

            // Normalised progress: with Duration 0.3 and m_Timer 0.15, t is 0.5. Past the duration
            // t stays at 1, so the offset keeps whatever the curve gives at 1, which is zero for
            // the default curve.
            float t = Mathf.Clamp01(m_Timer / Duration);

            float dampingCoeff = m_DampingCurve.Evaluate(t);
            // onUnitSphere has length 1, so the offset length is intensity times damping: 0.1 *
            // 0.5 gives 0.05 units in a random direction.
            transform.localPosition = Random.onUnitSphere * m_Intensity * dampingCoeff;

            m_Timer += TimeManager.Instance.PlatypusDeltaTime;
        }

        public void InitialiseDefault()
        {
            D.CoreLog(("Initialised default values for: " +
                      gameObject.name));
            Initialise(0.10f, 0.30f);
        }

        public void Initialise(float intensity,
                               float duration,
                               bool destroyOnUnload = false,
                               AnimationCurve dampingCurve = null)
        {
            b_Initialised = true;
            b_DestroyOnUnload = destroyOnUnload;
            m_Intensity = intensity;
            m_Duration = duration;
            // A null curve keeps the current damping curve, which is the inspector or default
            // linear 1-to-0 curve.
            if (dampingCurve != null) { m_DampingCurve = dampingCurve; }
        }
    }
}
