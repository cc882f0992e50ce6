using System.Collections.Generic;
using UnityEngine;

namespace LansaRex.CameraSystem.Example
{
    /// <summary>
    /// Example controller showing additional features such as manually triggering shake. And an extended example for
    /// binding different behaviour to keyboard input.
    /// </summary>
    public class ExampleModularCameraController : BaseModularCameraController
    {
        [Header("ExampleController")]
        [SerializeField] 
        private BaseCameraModule m_FollowTracking;
        [SerializeField] 
        private BaseCameraModule m_InspectorTrackingCamera;
        [SerializeField]
        private BaseCameraModule m_FixedLookAt;

        // modules we can add/remove/enable on the fly
        //
        private TrackingCameraModule m_RuntimeTrackingModule;
        
        [SerializeField]
        private CameraShakeModule m_InspectorShakeModule;
        
        //FadeOverlayAdditiveModule is used to create a fade in/out transition
        [SerializeField]
        private FadeOverlayAdditiveModule m_FadeModule;

        
        
        protected override void Start()
        {
            base.Start();
        }
        
        private void Update()
        {
            // DEMO: fixed look at module
            //
            if ( Input.GetKeyDown(KeyCode.Alpha1) ) {
                // Zero duration switches views instantly with no blend.
                LoadModule(m_FixedLookAt, 0f);
            }

            // DEMO: follow tracking, which requires objects. will support one or more
            //
            if ( Input.GetKeyDown(KeyCode.Alpha2) ) {
                LoadModule(m_FollowTracking, 2f);
            }

            // DEMO: inspector tweakable tracking module
            //
            if ( Input.GetKeyDown(KeyCode.Alpha3) ) {
                LoadModule(m_InspectorTrackingCamera, 1f);
            }

            // DEMO: runtime auto construct a tracking module and load it
            //
            if ( Input.GetKeyDown(KeyCode.Alpha4) ) {
                CreateAndAssignTrackingModule();
            }
            
            // toggle the idle movement additive module
            //
            if ( Input.GetKeyDown(KeyCode.Alpha5) ) {
                ToggleIdleMovement();
            }
            
            // Manually shake the camera, either using a runtime or inspector based module - you can set the desired 
            // intensity in the inspector or code.
            if ( Input.GetKeyDown(KeyCode.Alpha6) ) {
                // The module's own duration is passed, but the base controller always forwards -1
                // to the camera.
                LoadAdditiveModule(m_InspectorShakeModule, m_InspectorShakeModule.Duration);
            }
            
            // back to the start module over 3s
            if ( Input.GetKeyDown(KeyCode.Alpha7) ) {
                LoadModule(m_StartModule, 3f);
            }
            
            // shake using a runtime created module, without an animation curve modifier
            if ( Input.GetKeyDown(KeyCode.Alpha8) ) {
                Shake(0.3f, 0.5f);
            }

            if ( Input.GetKeyDown(KeyCode.F) ) {
                
                //FADE: Usage example of the FadeOverlayAdditiveModule
                ToggleFadeModule();
            }
        }

        private void ToggleFadeModule()
        {
            // Loaded reflects the camera's SetLoaded calls, so toggling follows the real state.
            if (m_FadeModule.Loaded)
            {
                RemoveAdditiveModule(m_FadeModule);
            }
            else
            {
                LoadAdditiveModule(m_FadeModule);
            }
        }
        
        private void ToggleIdleMovement()
        {
            if (m_StartAdditiveModule.Loaded) {
                RemoveAdditiveModule(m_StartAdditiveModule);
            }
            else {
                LoadAdditiveModule(m_StartAdditiveModule);
            }
        }

        private void CreateAndAssignTrackingModule()
        {
            // initialize and load if we havent created it before, otherwise just load the old one
            if ( m_RuntimeTrackingModule != null ) {
                LoadModule(m_RuntimeTrackingModule, 1f);
                return;
            }

            // create a tracking module...
            m_RuntimeTrackingModule = CreateModule<TrackingCameraModule>();
            // The tracked list is copied, so later tracking changes do not alter this module's
            // list.
            m_RuntimeTrackingModule.Initialise(new Vector3(2, 10, 5), ModularCamera.transform.rotation ,new List<GameObject>(m_TrackedObjects));
            //... and optionally override the settings by constructing them manually. we use the same settings struct as
            // an inspector based module as this is past on initialize... The inspector module just has an exposed field 
            // of this settings struct.
            var curSettings = (TrackingCameraModuleSettings)m_RuntimeTrackingModule.GetCurrentSettings();

            // rotation attributes
            curSettings.enableRotation = true;
            curSettings.noLocalYRotation = false;
            curSettings.rotLerpMode = TrackingCameraModule.LerpMode.CURVE;
            curSettings.rotCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // Curve output maps to rotation speed between 4 and 20.
            curSettings.rotCurveMin = 4f;
            curSettings.rotCurveMax = 20f;
            curSettings.enableTranslation = false;
            
            // zoom
            curSettings.enableZoom = true;
            curSettings.useLocalXZoomDistance = false;
            curSettings.zoomMode = TrackingCameraModule.ZoomMode.FOV;
            curSettings.fovLerpRate = 4f;
            // Between 1 and 7.9 units of spread, FOV is interpolated from 27 to 100 along the
            // curve.
            curSettings.minFOVDistance = 1.0f;
            curSettings.maxFOVDistance = 7.9f;
            curSettings.minFOV = 27f;
            curSettings.maxFOV = 100f;
            curSettings.fovInterpolationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

           // Settings must be loaded before the module is loaded, or the first blend uses the old
           // values.
           m_RuntimeTrackingModule.LoadSettings(curSettings);

           LoadModule(m_RuntimeTrackingModule, 1f);
        }
    }
}
