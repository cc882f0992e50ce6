/*
 * Fades the view to black, holds it, and fades it back in, using a full-screen black Image on a
 * child Canvas. Awake finds the Canvas and Image and hides the Canvas. Loading the module calls
 * TriggerFade, which shows the Canvas on the overlay camera and starts the fade-out, and unloading
 * hides the Canvas again. UpdateModule advances a timer against m_CurrentFadeDuration and steps
 * through three phases: fade-out, delay and fade-in. It stops once b_Active is cleared.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRex.CameraSystem
{
    public class FadeOverlayCameraModuleSettings : BaseCameraModuleSettings
    {
        public float fadeOutDuration;
        public float fadeInDuration;
        public float fadeInDelay;
        public AnimationCurve fadeCurve;
    }

    public class FadeOverlayAdditiveModule : BaseAdditiveCameraModule
    {
        private float m_FadeTimer;

        private Canvas m_Canvas;
        private Image m_Image;

        [SerializeField]
        private Camera m_OverlayCamera;

        [SerializeField]
        private float m_FadeOutDuration = 3.0f;
        [SerializeField]
        private float m_FadeInDuration = 3.0f;
        [SerializeField]
        private float m_FadeInDelay = 1.0f;
        [SerializeField]
        private AnimationCurve m_FadeCurve =
            AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        /// <summary>
        /// Phases: b_FadingIn false is the fade-out, b_FadingIn with b_FadeInDelay is the black
        /// hold, and b_FadingIn alone is the fade-in.
        /// </summary>
        private bool b_Active;
        private bool b_FadeInDelay;

        private bool b_FadingIn;
        private float m_CurrentFadeDuration;

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            return new FadeOverlayCameraModuleSettings()
            {
                fadeOutDuration = m_FadeOutDuration,
                fadeInDuration = m_FadeInDuration,
                fadeInDelay = m_FadeInDelay,
                fadeCurve = m_FadeCurve
            };
        }

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            var settings_ = (FadeOverlayCameraModuleSettings)settings;

            m_FadeInDuration = settings_.fadeInDuration;
            m_FadeOutDuration = settings_.fadeOutDuration;
            m_FadeInDelay = settings_.fadeInDelay;
            m_FadeCurve = settings_.fadeCurve;
        }

        protected override void Awake()
        {
            base.Awake();
            m_Canvas = GetComponentInChildren<Canvas>();
            // Screen-space-camera mode draws the canvas in front of the camera assigned in
            // TriggerFade, at planeDistance.
            m_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            m_Canvas.enabled = false;
            m_Image = GetComponentInChildren<Image>();
            m_Image.color = Color.black;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        protected override void Start()
        {
            base.Start();
            if (!b_Initialised)
            {
                D.CoreError("Fade additive module must be initialised in inspector for now.");
            }
        }

        public void Initialise(float fadeOutDuration,
                               float fadeInDelay,
                               float fadeInDuration)
        {
            m_FadeOutDuration = fadeOutDuration;
            m_FadeInDuration = fadeInDuration;
            m_FadeInDelay = fadeInDelay;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            TriggerFade();
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            m_Canvas.enabled = false;
        }

        public void TriggerFade()
        {
            m_FadeTimer = 0.0f;
            SetImageAlpha(0.0f);

            m_Canvas.enabled = true;
            m_Canvas.worldCamera = m_OverlayCamera;
            // Just past the near clip plane the canvas is not clipped, and almost nothing can sit
            // between it and the camera.
            m_Canvas.planeDistance = m_OverlayCamera.nearClipPlane + 0.1f;
            m_CurrentFadeDuration = m_FadeOutDuration;
            b_Active = true;
            b_FadingIn = false;
            b_FadeInDelay = false;
        }

        /// <summary>
        /// Jumps straight to the fade-in phase from the current frame. It does not set b_Active, so
        /// it only has an effect while a fade is running.
        /// </summary>
        public void TriggerFadeIn()
        {
            b_FadingIn = true;
            b_FadeInDelay = false;
            m_CurrentFadeDuration = m_FadeInDuration;
            m_FadeTimer = 0.0f;
        }

        public override void UpdateModule()
        {
            base.UpdateModule();

            if (!b_Active)
            {
                return;
            }

            m_FadeTimer += Time.deltaTime;
            // With the defaults 3, 1 and 3, the fade-out ends at 3 s, the hold lasts until 4 s,
            // and the fade-in ends near 7 s, when b_Active is cleared.
            if (m_FadeTimer >= m_CurrentFadeDuration)
            {
                if (!b_FadingIn)
                {
                    b_FadeInDelay = true;
                    b_FadingIn = true;
                    m_CurrentFadeDuration = m_FadeInDelay;
                    m_FadeTimer = 0.0f;
                }
                else if (b_FadeInDelay)
                {
                    b_FadeInDelay = false;
                    m_CurrentFadeDuration = m_FadeInDuration;
                    m_FadeTimer = 0.0f;
                }
                else
                {
                    b_Active = false;
                }
            }

            // The fade-in evaluates the curve in reverse. With the linear default, alpha rises
            // from 0 to 1, then falls back; halfway through the fade-in, 1 - 0.5 gives alpha 0.5.
            if (!b_FadingIn)
            {
                SetImageAlpha(m_FadeCurve.Evaluate(m_FadeTimer / m_CurrentFadeDuration));
            }
            else if (!b_FadeInDelay)
            {
                SetImageAlpha(m_FadeCurve.Evaluate(1.0f - (m_FadeTimer / m_CurrentFadeDuration)));
            }
            else
            {
                SetImageAlpha(1.0f);
            }
        }

        private void SetImageAlpha(float a)
        {
            var color = m_Image.color;
            // The clamp holds alpha in range when the curve overshoots or the timer passes the
            // duration on the last frame.
            color.a = Mathf.Clamp01(a);
            m_Image.color = color;
        }
    }
}
