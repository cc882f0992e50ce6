/*
 * A tracking camera whose target position follows a Transform. It overrides only
 * BaseTrackingCameraModule's translation step, setting m_TargetPos to the followed position plus
 * m_TargetPosOffset. It also extends the settings round-trip with the followed Transform.
 * FollowTrackingCameraModuleSettings copies the base tracking fields one by one from an existing
 * settings object, so GetCurrentSettings can take the base snapshot and add followTransform on
 * top.
 */
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class FollowTrackingCameraModuleSettings : BaseTrackingCameraModuleSettings
    {
        public Transform followTransform;

        /// <summary>
        /// Because this is a field-by-field copy, a field added to the base settings type must also
        /// be added here. Otherwise follow settings carry that field's default value instead.
        /// </summary>
        public FollowTrackingCameraModuleSettings(
            BaseTrackingCameraModuleSettings baseCameraModuleSettings)
        {
            smoothUntrackingLerpRate = baseCameraModuleSettings.smoothUntrackingLerpRate;
            enableRotation = baseCameraModuleSettings.enableRotation;

            noLocalYRotation = baseCameraModuleSettings.noLocalYRotation;
            rotLerpMode = baseCameraModuleSettings.rotLerpMode;
            rotSpeed = baseCameraModuleSettings.rotSpeed;
            rotCurveMin = baseCameraModuleSettings.rotCurveMin;
            rotCurveMax = baseCameraModuleSettings.rotCurveMax;
            rotCurve = baseCameraModuleSettings.rotCurve;
            lookAtOffset = baseCameraModuleSettings.lookAtOffset;

            enableTranslation = baseCameraModuleSettings.enableTranslation;
            targetPosOffset = baseCameraModuleSettings.targetPosOffset;
            translationSpeed = baseCameraModuleSettings.translationSpeed;
            lockXAxis = baseCameraModuleSettings.lockXAxis;
            lockYAxis = baseCameraModuleSettings.lockYAxis;
            lockZAxis = baseCameraModuleSettings.lockZAxis;

            enableZoom = baseCameraModuleSettings.enableZoom;
            keepObjectsInView = baseCameraModuleSettings.keepObjectsInView;
            viewportBuffer = baseCameraModuleSettings.viewportBuffer;
            useLocalXZoomDistance = baseCameraModuleSettings.useLocalXZoomDistance;
            fovLerpRate = baseCameraModuleSettings.fovLerpRate;
            
            minFOVDistance = baseCameraModuleSettings.minFOVDistance;
            maxFOVDistance = baseCameraModuleSettings.maxFOVDistance;
            minFOV = baseCameraModuleSettings.minFOV;
            maxFOV = baseCameraModuleSettings.maxFOV;
            fovInterpolationCurve = baseCameraModuleSettings.fovInterpolationCurve;
        }
    }
    
    public class FollowTrackingCameraModule : BaseTrackingCameraModule
    {
        #region Members

        [Header("ModuleSpecificSettings")]
        [SerializeField]
        [Tooltip("The transform position that is used to set the target position.")]
        private Transform m_FollowTransform;

        #endregion

        protected override void UpdateTranslationValues()
        {
            // With no follow transform, m_TargetPos keeps its previous value. Example: following
            // (2,0,5) with offset (0,3,-4) gives a target of (2,3,1).
            if (m_FollowTransform != null)
            {
                m_TargetPos = m_FollowTransform.position + m_TargetPosOffset;
            }
        }
        
        public void SetFollowTransform(Transform followTransform)
        {
            m_FollowTransform = followTransform;
        }

        #region Settings

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            // The base call loads the shared tracking settings before the follow transform. The
            // cast then requires FollowTrackingCameraModuleSettings and throws
            // InvalidCastException for any other type.
            base.LoadSettings(settings);
            var settings_ = (FollowTrackingCameraModuleSettings)settings;
            m_FollowTransform = settings_.followTransform;
        }

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            // The base snapshot must be a BaseTrackingCameraModuleSettings for this cast to
            // succeed and feed the copying constructor.
            return new FollowTrackingCameraModuleSettings(
                (BaseTrackingCameraModuleSettings)base.GetCurrentSettings())
            {
                followTransform = m_FollowTransform
            };
        }

        #endregion
    }
}
