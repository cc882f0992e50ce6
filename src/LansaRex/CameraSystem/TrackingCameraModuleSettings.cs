/*
 * Plain data holder for a tracking camera's configuration, grouped into rotation, translation,
 * follow offset and zoom fields, with its mode enums taken from TrackingCameraModule.
 */
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class TrackingCameraModuleSettings : BaseCameraModuleSettings
    {
        public bool enableRotation, noLocalYRotation;
        public TrackingCameraModule.LerpMode rotLerpMode;

        public float rotSpeed, rotCurveMin, rotCurveMax;
        public AnimationCurve rotCurve;
        public Vector3 lookAtOffset;

        public bool enableTranslation;
        public Vector3 targetPosOffset;

        public float translationSpeed;
        public TrackingCameraModule.TranslationMode translationMode;

        /// <summary>
        /// Carries the same offset direction and distance fields as
        /// RelativeTrackingCameraModuleSettings, here next to a follow transform and
        /// translationMode.
        /// </summary>
        public Transform followTransform;
        public Vector3 offsetDirWorld;
        public float offsetDistance;

        public bool enableZoom;
        public bool useLocalXZoomDistance;
        public TrackingCameraModule.ZoomMode zoomMode;

        public float fovLerpRate;
        public float minFOVDistance, maxFOVDistance;
        public float minFOV, maxFOV;

        public AnimationCurve fovInterpolationCurve;
    }
}
