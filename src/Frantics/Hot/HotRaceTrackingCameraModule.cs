/*
 * Places a tracking camera at a world-space offset from the average position of its tracked
 * objects, optionally recomputing the x offset from the preview camera's field of view. The module
 * exchanges its offset direction and distance through RelativeTrackingCameraModuleSettings, and
 * HotRaceTrackingCameraModuleSettings copies the base tracking settings and adds the same two
 * fields.
 */
namespace Frantics.Hot
{
	using UnityEngine;
	using DG.Tweening;
	using LansaRex.CameraSystem;
    public class HotRaceTrackingCameraModuleSettings : BaseTrackingCameraModuleSettings
    {
        public Vector3 offsetDirWorld;
        public float offsetDistance;
        /// <summary>
        /// Fields are copied one by one, so a base setting missing from this list keeps whatever
        /// the base constructor gives it.
        /// </summary>
        public HotRaceTrackingCameraModuleSettings(BaseTrackingCameraModuleSettings baseCameraModuleSettings)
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

            this.enableTranslation = baseCameraModuleSettings.enableTranslation;
            this.targetPosOffset = baseCameraModuleSettings.targetPosOffset;
            this.translationSpeed = baseCameraModuleSettings.translationSpeed;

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
        }
    }
	public class HotRaceTrackingCameraModule : BaseTrackingCameraModule
	{
		[SerializeField]
		private bool m_RecomputeOffset;

		// Relative tracking specific fields
		[Header("ModuleSpecificSettings")]
		[SerializeField]
		[Tooltip("The world space direction that the camera will be offset from the LookAt position.")]
		private Vector3 m_OffsetDirWorld = Vector3.left;

		[SerializeField]
		[Tooltip("The distance that the camera will be offset from the LookAt position in the OffsetDirWorld direction.")]
		private float m_OffsetDistance = 3f;

		protected override void UpdateTranslationValues()
		{
			// update the target position
			if (m_TrackedObjects.Count > 0)
			{
				if (m_OffsetDirWorld != Vector3.zero)
				{
					// The direction is normalized, so only m_OffsetDistance sets how far the
					// camera sits: a direction of (2,0,0) with distance 3 adds (3,0,0) before
					// m_TargetPosOffset. A zero direction or an empty tracked list leaves
					// m_TargetPos unchanged.
					m_TargetPos = m_TrackedObjectsAvgWorldPos + m_OffsetDirWorld.normalized * m_OffsetDistance + m_TargetPosOffset;
				}
				if (m_RecomputeOffset)
				{
					// The x value of the offset is recomputed from the field of view and stored
					// back, so later target positions use the new offset.
					Vector3 target = this.m_TargetPosOffset;
					// Example: a field of view of 60 gives an x offset of 6, which takes effect on
					// the next update because the target was already computed above.
					target.x = PreviewCamera.fieldOfView / 10;
					this.m_TargetPosOffset = target;
				}
			}
		}

		public override void SetPosAndRot(Vector3 position, Quaternion rotation)
		{
			base.SetPosAndRot(position, rotation);
			// With tracked objects and a non-zero direction, the update below replaces this
			// position with the tracked target.
			m_TargetPos = position;
			UpdateTranslationValues();
		}

		public override void LoadSettings(BaseCameraModuleSettings settings)
		{
			base.LoadSettings(settings);
			// The cast needs a RelativeTrackingCameraModuleSettings instance, such as the one
			// GetCurrentSettings returns; any other type throws InvalidCastException.
			var newSettings = (RelativeTrackingCameraModuleSettings)settings;
			m_OffsetDirWorld = newSettings.offsetDirWorld;
			m_OffsetDistance = newSettings.offsetDistance;
		}

		public override BaseCameraModuleSettings GetCurrentSettings()
		{
			var retSettings = new RelativeTrackingCameraModuleSettings((BaseTrackingCameraModuleSettings)base.GetCurrentSettings());
			retSettings.offsetDirWorld = m_OffsetDirWorld;
			retSettings.offsetDistance = m_OffsetDistance;
			return retSettings;
		}
	}
}
