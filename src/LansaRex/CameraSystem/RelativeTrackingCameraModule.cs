/*
 * Tracking camera module that places the camera at a fixed world-space offset from the average
 * position of its tracked objects, plus the target offset. A settings class extends the base
 * tracking settings with that offset, so the module's state can be captured and restored.
 */
using LansaRex.CameraSystem;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class RelativeTrackingCameraModuleSettings : BaseTrackingCameraModuleSettings
    {
        public Vector3 offsetDirWorld;
        public float offsetDistance;

        /// <summary>
        /// Copies the base tracking fields one by one, so GetCurrentSettings can wrap the object
        /// produced by the base class and add the offset fields.
        /// </summary>
        public RelativeTrackingCameraModuleSettings(BaseTrackingCameraModuleSettings baseCameraModuleSettings)
        {
            this.smoothUntrackingLerpRate = baseCameraModuleSettings.smoothUntrackingLerpRate;

            this.enableRotation = baseCameraModuleSettings.enableRotation;
            this.noLocalYRotation = baseCameraModuleSettings.noLocalYRotation;
            this.rotLerpMode = baseCameraModuleSettings.rotLerpMode;
            this.rotSpeed = baseCameraModuleSettings.rotSpeed;
            this.rotCurveMin = baseCameraModuleSettings.rotCurveMin;
            this.rotCurveMax = baseCameraModuleSettings.rotCurveMax;
            this.rotCurve = baseCameraModuleSettings.rotCurve;
            this.lookAtOffset = baseCameraModuleSettings.lookAtOffset;
            this.clampPitch = baseCameraModuleSettings.clampPitch;
            this.pitchMaxDeg = baseCameraModuleSettings.pitchMaxDeg;

            this.enableTranslation = baseCameraModuleSettings.enableTranslation;
            this.targetPosOffset = baseCameraModuleSettings.targetPosOffset;
            this.translationSpeed = baseCameraModuleSettings.translationSpeed;
            this.lockXAxis = baseCameraModuleSettings.lockXAxis;
            this.lockYAxis = baseCameraModuleSettings.lockYAxis;
            this.lockZAxis = baseCameraModuleSettings.lockZAxis;
            this.clampXAxis = baseCameraModuleSettings.clampXAxis;
            this.clampXMinMax = baseCameraModuleSettings.clampXMinMax;
            this.clampZAxis = baseCameraModuleSettings.clampZAxis;
            this.clampZMinMax = baseCameraModuleSettings.clampZMinMax;

            this.enableZoom = baseCameraModuleSettings.enableZoom;
            this.keepObjectsInView = baseCameraModuleSettings.keepObjectsInView;
            this.viewportBuffer = baseCameraModuleSettings.viewportBuffer;
            this.useLocalXZoomDistance = baseCameraModuleSettings.useLocalXZoomDistance;
            this.fovLerpRate = baseCameraModuleSettings.fovLerpRate;
            this.minFOVDistance = baseCameraModuleSettings.minFOVDistance;
            this.maxFOVDistance = baseCameraModuleSettings.maxFOVDistance;
            this.minFOV = baseCameraModuleSettings.minFOV;
            this.maxFOV = baseCameraModuleSettings.maxFOV;
            this.fovInterpolationCurve = baseCameraModuleSettings.fovInterpolationCurve;
            this.useLocalYZoomDistance = baseCameraModuleSettings.useLocalYZoomDistance;
        }
    }

    public class RelativeTrackingCameraModule : BaseTrackingCameraModule {

        /// <summary>
        /// Only the direction matters, because it is normalized before scaling.
        /// </summary>
        [SerializeField][Header("ModuleSpecificSettings")][Tooltip("The world space direction that the camera will be offset from the LookAt position.")] Vector3 m_OffsetDirWorld = Vector3.left;
        [Tooltip("The distance that the camera will be offset from the LookAt position in the OffsetDirWorld direction.")]
        [SerializeField] float m_OffsetDistance = 3;

        /// <summary>
        /// Example: a tracked average of (0,0,0), direction (0,0,-2), distance 3 and offset (0,1,0)
        /// give a target of (0,1,-3). A zero direction can't be normalized, so in that case the
        /// target position is left as it was.
        /// </summary>
        protected override void UpdateTranslationValues ()
        {
            if (m_OffsetDirWorld != Vector3.zero)
                m_TargetPos = m_TrackedObjectsAvgWorldPos + m_OffsetDirWorld.normalized * m_OffsetDistance + m_TargetPosOffset;
        }

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            // Base fields are loaded first. The cast then throws InvalidCastException for settings
            // that are not RelativeTrackingCameraModuleSettings, after the base values have
            // already been applied.
            base.LoadSettings(settings);
            RelativeTrackingCameraModuleSettings curCameraModuleSettings = (RelativeTrackingCameraModuleSettings)settings;

            // The direction is stored as given and normalized only when used.
            m_OffsetDirWorld = curCameraModuleSettings.offsetDirWorld;
            m_OffsetDistance = curCameraModuleSettings.offsetDistance;
        }

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            // Relies on the base returning a BaseTrackingCameraModuleSettings; the cast throws
            // otherwise.
            RelativeTrackingCameraModuleSettings relativeTrackingCameraModuleSettings = new RelativeTrackingCameraModuleSettings((BaseTrackingCameraModuleSettings)base.GetCurrentSettings());
            relativeTrackingCameraModuleSettings.offsetDirWorld = m_OffsetDirWorld;
            relativeTrackingCameraModuleSettings.offsetDistance = m_OffsetDistance;

            return relativeTrackingCameraModuleSettings;
        }
    }
}
