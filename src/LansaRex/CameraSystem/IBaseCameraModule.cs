/*
 * Camera module contract: set and read the pose, update the module on each call, and load or read
 * back its settings.
 */
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public interface IBaseCameraModule
    {
        void SetPosAndRot(Vector3 position, Quaternion rotation);
        void UpdateModule();
        Vector3 GetPosition();
        Quaternion GetRotation();
        void LoadSettings(BaseCameraModuleSettings settings);
        BaseCameraModuleSettings GetCurrentSettings();
    }
}
