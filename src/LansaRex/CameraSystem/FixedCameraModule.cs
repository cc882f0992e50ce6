/*
 * Holds a fixed camera pose. Awake records the transform's current world position and rotation
 * through SetPosAndRot and marks the module initialised. UpdateModule does nothing, and the pose
 * round-trips through FixedCameraModuleSettings.
 */
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class FixedCameraModuleSettings : BaseCameraModuleSettings
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }

    public class FixedCameraModule : BaseCameraModule
    {
        protected override void Awake()
        {
            base.Awake();
            SetPosAndRot(transform.position, transform.rotation);
            
            // Marking initialisation here lets a scene-placed module count as ready without any
            // Initialise call.
            b_Initialised = true;
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void UpdateModule()
        {
        }

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            var settings_ = (FixedCameraModuleSettings)settings;
            SetPosAndRot(settings_.Position, settings_.Rotation);
        }

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            return new FixedCameraModuleSettings()
            {
                Position = transform.position,
                Rotation = transform.rotation
            };
        }
    }
}
