/*
 * Adds four public tuning values to BaseCameraModuleSettings; the numbers start at zero and the
 * curve has no initializer.
 */
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class IdleMovementCameraModuleSettings : BaseCameraModuleSettings
    {
        public float magnitude = 0;
        public float newPositionInterval = 0;
        public float newPositionIntervalRandomDeviation = 0;
        public AnimationCurve relativePositionCurve;
    }
}
