/*
 * Per-module DoF data that PostProcessModularCameraController reads when the module loads;
 * UpdateFocus asks the controller above it to apply the focus target again.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace LansaRex.CameraSystem
{
    public class DOFSetting : BaseGameObject
    {
        public DepthOfFieldModel.Settings DOFSettings;
        public bool CustomInterpolationDuration;
        public float InterpolationDuration;
        public bool FocusOnTarget = true;

        public Transform OverrideFocusTarget;

        public void UpdateFocus()
        {
            GetComponentInParent<PostProcessModularCameraController>().UpdateFocus();
        }
    }
}
