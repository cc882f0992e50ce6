/*
 * A data-only set of tuning values for a tracking camera module, grouped into rotation,
 * translation and zoom, with no logic of its own. Modules take it through LoadSettings and hand it
 * back from GetCurrentSettings, so one instance can be edited and reloaded at runtime.
 */
using System;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    /// <summary>
    /// Serializable lets Unity show and save this class as a nested inspector field on a module.
    /// </summary>
    [Serializable]
    public class BaseTrackingCameraModuleSettings : BaseCameraModuleSettings
    {
        // untracking lerp rate
        public float                     smoothUntrackingLerpRate;
        
        // rotation
        public bool                      enableRotation;
        public bool                      noLocalYRotation;
        public bool                      clampPitch;
        public float                     pitchMaxDeg; // ~85 degrees is nice to not get disoriented but see target

        public BaseTrackingCameraModule.LerpMode rotLerpMode;
        public float                      rotSpeed;

        /// <summary>
        /// The example controller uses CURVE mode with rotCurveMin 4, rotCurveMax 20 and a linear
        /// 0–1 rotCurve.
        /// </summary>
        public float                      rotCurveMin;
        public float                      rotCurveMax;
        public AnimationCurve             rotCurve;
        
        public Vector3                   lookAtOffset;
        
        // translation
        public bool                      enableTranslation;
        public Vector3                   targetPosOffset;
        public float                     translationSpeed;
        public bool                      lockXAxis;
        public bool                      clampXAxis;
        public bool                      clampZAxis;
        public Vector2                   clampXMinMax, clampZMinMax;
        public bool                      lockYAxis;
        public bool                      lockZAxis;

        // zoom
        public bool                      enableZoom;
        public bool                      keepObjectsInView;
        public float                     viewportBuffer;
        public bool                      useLocalXZoomDistance;
        public bool                      useLocalYZoomDistance; // option to only consider height
        public float                     fovLerpRate;
        
        // manual cone shape adjusting - avoid u shape when widening distance without widening too much. 
        public float                     minFOVDistance;
        /// <summary>
        /// The example controller sets distances 1.0 to 7.9 with FOVs 27 to 100 and a linear
        /// interpolation curve.
        /// </summary>
        public float                     maxFOVDistance;
        public float                     minFOV;
        public float                     maxFOV;
        public AnimationCurve            fovInterpolationCurve;
    }
}
