/*
 * Serializable camera shake settings: duration, intensity and a damping curve.
 */
using System;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    [Serializable]
    public class CameraShakeModuleSettings : BaseCameraModuleSettings
    {
        public float duration;
        public float intensity;
        public AnimationCurve dampingCurve;
    }
}
