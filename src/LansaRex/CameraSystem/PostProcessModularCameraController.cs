/*
 * Modular camera controller that, when a module starts loading, blends the
 * CameraEffectsController's depth of field toward the DOFSetting on the module returned by
 * NextOrCurrentModule. If that module has none, it blends toward OriginalDOFSettings.
 */
using LansaRex.CameraSystem;
using UnityEngine;
using LansaRex;

namespace LansaRex.CameraSystem
{
    public class PostProcessModularCameraController : BaseModularCameraController
    {
        [SerializeField] protected CameraEffectsController m_CameraEffectsController;

        protected override void OnModuleStartedLoading(float interpolationDuration)
        {
            if(m_CameraEffectsController != null)
            {
                var dofSettings = NextOrCurrentModule.GetComponent<DOFSetting>();

                if (dofSettings != null)
                {
                    if (dofSettings.CustomInterpolationDuration)
                    {
                        // A DOFSetting may override the camera's blend length for its DoF change.
                        interpolationDuration = dofSettings.InterpolationDuration;
                    }

                    m_CameraEffectsController.SmoothChangeDepthOfFieldSettings(dofSettings.DOFSettings, interpolationDuration);
                    m_CameraEffectsController.DynamicFocusEnabled = dofSettings.FocusOnTarget;

                    if (dofSettings.OverrideFocusTarget != null)
                    {
                        // With a custom non-zero duration, the focus glide speed is 1/duration, so
                        // 0.5 s gives 2. Otherwise -1 makes focus jump.
                        m_CameraEffectsController.FocusOnTarget(dofSettings.OverrideFocusTarget, interpolationDuration != 0 && dofSettings.CustomInterpolationDuration ? 1 / interpolationDuration : -1f);
                    }
                }
                else
                {
                    // OriginalDOFSettings holds the last value written through
                    // DepthOfFieldSettings, not only the startup settings.
                    m_CameraEffectsController.SmoothChangeDepthOfFieldSettings(m_CameraEffectsController.OriginalDOFSettings, interpolationDuration);
                    m_CameraEffectsController.DynamicFocusEnabled = true;
                }
            }
        }

        public void UpdateFocus()
        {
            var dofSettings = NextOrCurrentModule.GetComponent<DOFSetting>();
            if (dofSettings != null)
            {
                // No speed is passed, so the default -1 makes focus jump. A null override target
                // stops dynamic focus updates.
                m_CameraEffectsController.FocusOnTarget(dofSettings.OverrideFocusTarget);
            }
        }
    }
}
