/*
 * Drives depth of field on a camera's post-processing profile. It works on a private copy of the
 * profile, blends smoothly between DoF settings over time, keeps the focus distance on a target
 * transform and can swap in a full blur. DepthOfFieldSettings is the single path for DoF writes:
 * it stores each value in m_OriginalDofSettings and pushes it to the profile only while blur is
 * off, so turning blur off restores whatever was last requested. Update first advances any blend
 * started by SmoothChangeDepthOfFieldSettings and then overwrites focusDistance from the focus
 * target, so dynamic focus wins over the blended distance each frame.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace LansaRex.CameraSystem
{
    [RequireComponent(typeof(PostProcessingBehaviour))]
    public class CameraEffectsController : BaseGameObject
    {
        // Objects References
        PostProcessingBehaviour m_PostBehaviour;
        PostProcessingProfile m_OriginalProfile;
        /// <summary>
        /// The runtime copy that all DoF edits go to. It stays null when the behaviour had no
        /// profile at Awake, and that makes the setters do nothing.
        /// </summary>
        PostProcessingProfile m_Profile;

        // Custom Variables
        [SerializeField] Transform m_FocusTarget;
        Transform m_PreviousFocusTarget;

        /// <summary>
        /// -1 means jump straight to the new focus target. Any other value is the rate per second
        /// at which m_FocusLerpValue climbs from 0 to 1, so 2 gives a half-second glide.
        /// </summary>
        [SerializeField] float m_FocusSpeedMultiplier = -1f;
        float m_FocusLerpValue;

        bool m_CustomFakeBlurEnabled;

        /// <summary>
        /// The unblurred DoF settings last requested through DepthOfFieldSettings.
        /// OriginalDOFSettings reports them, and they are applied again when blur is switched off.
        /// </summary>
        DepthOfFieldModel.Settings m_OriginalDofSettings;
        DepthOfFieldModel.Settings m_BlurDofSettings;
        /// <summary>
        /// Snapshot of the profile's DoF taken at Awake. Reset does not refresh it, so
        /// ResetDepthOfFieldSettings returns to these startup values.
        /// </summary>
        DepthOfFieldModel.Settings m_DefaultDofSettings;

        DepthOfFieldModel.Settings m_PreChangeDofSettings;
        DepthOfFieldModel.Settings m_PostChangeDofSettings;

        float m_DofChangeSpeed = 1f;
        bool m_DofChangeInProgress;
        float m_DofChangeProgress;

        bool m_DynamicFocusEnabled = true;

        protected override void Awake()
        {
            base.Awake();

            m_PostBehaviour = GetComponent<PostProcessingBehaviour>();
            if (m_PostBehaviour.profile != null)
            {
                m_OriginalProfile = m_PostBehaviour.profile; // Save original profile
                // Instantiate gives a separate profile, so runtime edits don't write into the
                // profile asset the behaviour was given.
                m_Profile = Instantiate(m_PostBehaviour.profile); // Create a copy of the profile
                m_PostBehaviour.profile = m_Profile; // Apply new profile

                m_OriginalDofSettings = m_Profile.depthOfField.settings; // Save the default DoF settings (pre module start).
            }

            // A very near focus distance with a long focal length and the largest kernel leaves
            // almost nothing in focus, which is what BlurEnabled shows.
            m_BlurDofSettings = new DepthOfFieldModel.Settings();
            m_BlurDofSettings.focusDistance = 0.1f;
            m_BlurDofSettings.focalLength = 300;
            m_BlurDofSettings.kernelSize = DepthOfFieldModel.KernelSize.VeryLarge;

            m_DefaultDofSettings = m_OriginalDofSettings;
        }

        protected void Update()
        {
            if(m_DofChangeInProgress)
            {
                // m_DofChangeSpeed is 1/duration, so with a duration of 2 progress gains 0.5 per
                // second and reaches 1 after two seconds.
                m_DofChangeProgress += Time.deltaTime * m_DofChangeSpeed;
                m_DofChangeProgress = Mathf.Clamp01(m_DofChangeProgress);

                // Goes through the property, so a blend that runs while blur is on only updates
                // the stored settings and leaves the profile alone.
                DepthOfFieldSettings = LerpDepthOfFieldSettings(m_PreChangeDofSettings, m_PostChangeDofSettings, m_DofChangeProgress);

                if(m_DofChangeProgress >= 1)
                {
                    m_DofChangeInProgress = false;
                }
            }

            if(m_DynamicFocusEnabled && m_FocusTarget != null)
            {
                DepthOfFieldModel.Settings setting = DepthOfFieldSettings;
                Vector3 targetPosition = m_FocusTarget.position;

                // The focus point glides from the old target to the new one only after
                // FocusOnTarget replaced an existing target with a speed other than -1. Otherwise
                // focus jumps to the current target.
                if(m_PreviousFocusTarget != null && m_FocusLerpValue < 1f && m_FocusSpeedMultiplier != -1f)
                {
                    m_FocusLerpValue += Time.deltaTime * m_FocusSpeedMultiplier;
                    m_FocusLerpValue = Mathf.Clamp01(m_FocusLerpValue);

                    targetPosition = Vector3.Lerp(m_PreviousFocusTarget.position, m_FocusTarget.position, m_FocusLerpValue);
                }

                // Focus distance is the straight-line distance from the camera to the focus point,
                // which may be blended, and it is written back through the property.
                setting.focusDistance = Vector3.Distance(this.cachedTransform.transform.position, targetPosition);

                DepthOfFieldSettings = setting;
            }
        }

        /// <summary>
        /// Resets the depth of field settings. Call this function once every new level.
        /// </summary>
        public void Reset()
        {
            if (m_PostBehaviour && m_OriginalProfile)
            {
                // Discards all runtime changes by taking a fresh copy; m_OriginalDofSettings and
                // the blur flag are reset to match it.
                m_Profile = Instantiate(m_OriginalProfile); // Create a copy of the profile
                m_PostBehaviour.profile = m_Profile; // Apply new profile
                m_CustomFakeBlurEnabled = false;
                m_OriginalDofSettings = m_Profile.depthOfField.settings;
            }
        }

        public bool DynamicFocusEnabled
        {
            get { return m_DynamicFocusEnabled; }
            set { m_DynamicFocusEnabled = value; }
        }

        public bool BlurEnabled
        {
            get { return m_CustomFakeBlurEnabled; }
            set
            {
                // Setting the same value again does nothing. Without a profile there is nothing to
                // change.
                if (m_CustomFakeBlurEnabled == value || m_Profile == null) return;

                m_CustomFakeBlurEnabled = value;

                if (value)
                {
                    m_Profile.depthOfField.settings = m_BlurDofSettings;
                    m_Profile.depthOfField.enabled = true;
                }
                else
                {
                    // Restores the enabled state from the original profile and the last requested
                    // unblurred settings, including any written while blur was on.
                    m_Profile.depthOfField.enabled = m_OriginalProfile.depthOfField.enabled;

                    m_Profile.depthOfField.settings = m_OriginalDofSettings;
                }
            }
        }

        public DepthOfFieldModel.Settings OriginalDOFSettings { get { return m_OriginalDofSettings; } }

        public DepthOfFieldModel.Settings DepthOfFieldSettings
        {
            get
            {
                if (m_Profile)
                {
                    if (m_CustomFakeBlurEnabled)
                    {
                        // While blurred, callers see the unblurred settings they asked for, not
                        // the blur preset that sits in the profile.
                        return m_OriginalDofSettings;
                    }
                    else
                    {
                        return m_Profile.depthOfField.settings;
                    }
                }

                // With no profile a default-constructed Settings is returned.
                return new DepthOfFieldModel.Settings();
            }

            set
            {
                if (m_Profile)
                {
                    m_OriginalDofSettings = value;

                    if (!m_CustomFakeBlurEnabled)
                    {
                        m_Profile.depthOfField.settings = value;
                    }
                }
            }
        }

        public void FocusOnTarget(Transform focusTarget, float interpolationMultiplier = -1f)
        {
            // Only replacing an existing target starts a glide; a first target is taken at once
            // and leaves the speed field unchanged. A null focusTarget stops Update from changing
            // the focus distance.
            if (m_FocusTarget != null)
            {
                m_FocusLerpValue = 0f;
                m_PreviousFocusTarget = m_FocusTarget;
                m_FocusSpeedMultiplier = interpolationMultiplier;
            }

            m_FocusTarget = focusTarget;
        }
      
        [ContextMenu("SetBlurEnabled")]
        void SetBlurEnabled() // Wrapper function for Debugging purpose
        {
            // Resets to startup DoF and stops any blend before blurring, so the stored unblurred
            // settings are the defaults when blur is later turned off.
            ResetDepthOfFieldSettings();
            m_DofChangeInProgress = false;
            BlurEnabled = true;
        }

        [ContextMenu("SetBlurDisabled")]
        void SetBlurDisabled() // Wrapper function for Debugging purpose
        {
            BlurEnabled = false;
        }

        public void ResetDepthOfFieldSettings()
        {
            DepthOfFieldSettings = m_DefaultDofSettings; // Reset to default DoF settings.
        }

        /// <summary>
        /// Smoothly changes the depth of field settings over time.
        /// </summary>
        /// <param name="newSettings"></param>
        /// <param name="duration"></param>
        public void SmoothChangeDepthOfFieldSettings(DepthOfFieldModel.Settings newSettings, float duration)
        {
            // Requests made while blurred are dropped rather than queued.
            if (BlurEnabled) return;

            // Starts from the current unblurred settings, wherever a previous blend had got to.
            m_PreChangeDofSettings = this.DepthOfFieldSettings;
            m_PostChangeDofSettings = newSettings;

            if (duration > 0)
            {
                m_DofChangeInProgress = true;
                m_DofChangeProgress = 0f;
                m_DofChangeSpeed = 1 / duration;

                D.CoreLog(string.Concat("Smooth Change Depth Of Field Settings. Duration = ", duration,
                    ". Progress = ",m_DofChangeProgress,
                    ". Change Speed = ", m_DofChangeSpeed), null);
            }
            else
            {
                // A zero or negative duration applies newSettings at once and cancels any running
                // blend.
                m_DofChangeInProgress = false;
                m_DofChangeProgress = 1f;

                DepthOfFieldSettings = this.m_PostChangeDofSettings;
            }
        }

        DepthOfFieldModel.Settings LerpDepthOfFieldSettings(DepthOfFieldModel.Settings settingA, DepthOfFieldModel.Settings settingB, float progress)
        {
            // Only aperture, focal length and focus distance are blended. Every other field, such
            // as kernel size, is copied from settingA for the whole blend.
            DepthOfFieldModel.Settings finalSetting = settingA;
            finalSetting.aperture = Mathf.Lerp(settingA.aperture, settingB.aperture, progress);
            finalSetting.focalLength = Mathf.Lerp(settingA.focalLength, settingB.focalLength, progress);
            finalSetting.focusDistance = Mathf.Lerp(settingA.focusDistance, settingB.focusDistance, progress);

            return finalSetting;
        }
    }
}
