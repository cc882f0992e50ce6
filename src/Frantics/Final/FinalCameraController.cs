/*
 * Moves the final-stage camera between fixed modules, an animator-driven shot and the tracking
 * module. Most fixed-camera switches first copy the module's preview-camera culling mask and far
 * clip plane onto the main camera, then load the module with a transition time. Awake snapshots
 * the main camera's culling, far clip, post-processing profile and fog state. Each switch back to
 * tracking or to the platform celebration camera schedules RestoreOriginalCameraSettings after
 * m_SetMainCameraTransitionTime. Start picks the first camera from the game's final mode.
 */
using System.Linq;
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Final
{
    public class FinalCameraController : BaseGameCameraController
    {
        [SerializeField, Header("FinalCameraController")] private Animator m_CameraAnimator;

        [SerializeField] private float m_SkipGameCameraTransitionTime = 1f;

        [SerializeField] private float m_AuctionCameraTransitionTime = 2f;
        [SerializeField] private float m_SetMainCameraTransitionTime = 2f;

        [SerializeField] private FixedCameraModule m_WalkInCamera;
        [SerializeField] private FixedCameraModule m_IntroCrownCamera;
        [SerializeField] private FixedCameraModule m_AuctionCamera;
        [SerializeField] private FixedCameraModule m_PillarCamera;
        [SerializeField] private FixedCameraModule m_FoxCamera;
        [SerializeField] private FixedCameraModule m_FoxOutroCamera;
        [SerializeField] private FixedCameraModule m_FoxPlayerDeathCamera;
        [SerializeField] private FixedCameraModule m_CelebratePlayerOnPlatformCamera;
        [SerializeField] private FixedCameraModule m_PostCreditsCamera;
        [SerializeField] private FixedCameraModule m_PostCrownAuctionFoxCamera;
        [SerializeField] private FixedCameraModule m_PostCrownAuctionFinalCamera;
        [SerializeField] private BaseTrackingCameraModule m_TrackingModule;

        [SerializeField] private float m_PostCrownAuctionPlayersCameraTransitionTime = 0.5f;
        [SerializeField] private float m_PostCrownAuctionFoxCameraTransitionTime = 0.5f;

        //Winning sequence
        [SerializeField, Header("Winning sequence")] private FixedCameraModule m_OutroCamera;
        /// <summary>
        /// Tracking module pose and settings captured in SaveOriginalCameraSettings.
        /// </summary>
        private Vector3 m_OriginalTrackingPos = Vector3.zero;
        private Quaternion m_OriginalTrackingRot = Quaternion.identity;
        private BaseTrackingCameraModuleSettings m_OriginalTrackingSettings;


        //original camera settings
        private Camera m_MainCamera;
        /// <summary>
        /// Main camera values captured in Awake; RestoreOriginalCameraSettings writes them back.
        /// </summary>
        private int m_OriginalCulling;
        private float m_OriginalFarClipping;
        private UnityEngine.PostProcessing.PostProcessingProfile m_OriginalPostProcessProfile;
        private bool m_OriginalGlobalFogEnabled;

        /// <summary>
        /// Lets callers wait out the same delay used for the tracking blend and for restoring the
        /// original settings.
        /// </summary>
        public float MainCameraTransitionTime { get { return m_SetMainCameraTransitionTime; } }

        protected override void Awake()
        {
            // The snapshot is taken ahead of base.Awake, so it reflects the camera and tracking
            // module as set up in the scene rather than after base initialization; m_Camera must
            // already be assigned.
            SaveOriginalCameraSettings();
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // In final mode the post-auction final camera opens the scene; otherwise the intro
            // crown camera does, and both get their culling and far clip applied.
            if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.On)
            {
                CopyCameraSettings(m_PostCrownAuctionFinalCamera);
                LoadModule(m_PostCrownAuctionFinalCamera);
            }
            else
            {
                CopyCameraSettings(m_IntroCrownCamera);
                LoadModule(m_IntroCrownCamera);
            }
        }

        /// <summary>
        /// Returns the length of the clip the trigger starts, or 0 if no clip resolved.
        /// </summary>
        public float SwitchToAnimatedCamera(string triggerName)
        {
            m_CameraAnimator.SetTrigger(triggerName);
            // An epsilon update makes the animator take the trigger now, so the clip info read next
            // belongs to the new state and not to the previous one.
            m_CameraAnimator.Update(float.Epsilon);
            LoadModule(m_WalkInCamera);
            AnimatorClipInfo clipInfo = m_CameraAnimator.GetCurrentAnimatorClipInfo(0).FirstOrDefault();
            // With no clip on layer 0, FirstOrDefault returns a default AnimatorClipInfo whose
            // clip is null, giving 0.
            return clipInfo.clip != null ? clipInfo.clip.length : 0;
        }

        public void SwitchToIntroCrownCamera()
        {
            CopyCameraSettings(m_IntroCrownCamera);
            // Blends over one second, as does the auction switch; the pillar switch and the
            // default fox switch use half a second.
            LoadModule(m_IntroCrownCamera, 1f);
        }

        public void SwitchToAuctionCamera()
        {
            CopyCameraSettings(m_AuctionCamera);
            LoadModule(m_AuctionCamera, 1f);
        }

        public void SwitchToPillarCamera()
        {
            CopyCameraSettings(m_PillarCamera);
            LoadModule(m_PillarCamera, 0.5f);
        }

        public void SwitchToFoxCamera(float duration = 0.5f)
        {
            CopyCameraSettings(m_FoxCamera);
            LoadModule(m_FoxCamera, duration);
        }

        public void SwitchToFoxOutroCamera()
        {
            CopyCameraSettings(m_FoxOutroCamera);
            LoadModule(m_FoxOutroCamera);
        }

        public void SwitchToPostCreditsCamera()
        {
            CopyCameraSettings(m_PostCreditsCamera);
            LoadModule(m_PostCreditsCamera);
        }

        public void SwitchToFoxPlayerEliminationCamera()
        {
            CopyCameraSettings(m_FoxPlayerDeathCamera);
            LoadModule(m_FoxPlayerDeathCamera);
        }

        public void SwitchToPostCrownAuctionFoxCamera(Transform focusTarget)
        {
            // Unlike most fixed switches, these do not copy culling or far clip, so the main
            // camera keeps whatever the previous module set.
            LoadModule(m_PostCrownAuctionFoxCamera, m_PostCrownAuctionFoxCameraTransitionTime);
            m_CameraEffectsController.FocusOnTarget(focusTarget, -1f);
        }

        public void SwitchToPostCrownAuctionFinalCamera(Transform focusTarget, float duration = 0f)
        {
            LoadModule(m_PostCrownAuctionFinalCamera, duration);
            m_CameraEffectsController.FocusOnTarget(focusTarget, -1f);
        }

        public void SwitchToMainCamera()
        {
            // The restore is delayed by the blend time, so the previous module's culling and far
            // clip stay in effect while the tracking module blends in; with the default of 2, the
            // originals return 2 seconds after the call.
            Invoke(nameof(RestoreOriginalCameraSettings), m_SetMainCameraTransitionTime);
            LoadModule(m_TrackingModule, m_SetMainCameraTransitionTime);
        }

        public void SwitchToMainCameraInstantly()
        {
            // The switch is immediate, but the restore still waits m_SetMainCameraTransitionTime
            // seconds.
            Invoke(nameof(RestoreOriginalCameraSettings), m_SetMainCameraTransitionTime);
            LoadModule(m_TrackingModule);
        }

        public void SwitchToCelebratePlayerOnPlatormCameraInstantly()
        {
            Invoke(nameof(RestoreOriginalCameraSettings), m_SetMainCameraTransitionTime);
            // Also restores the original settings after the same delay, even though this loads a
            // fixed module rather than tracking.
            LoadModule(m_CelebratePlayerOnPlatformCamera);
        }

        private void CopyCameraSettings(FixedCameraModule cameraModule)
        {
            // Only culling mask and far clip are copied; post-processing and fog are left as they
            // are.
            var camera = cameraModule.PreviewCamera;
            m_MainCamera.cullingMask = camera.cullingMask;
            m_MainCamera.farClipPlane = camera.farClipPlane;
        }

        private void SaveOriginalCameraSettings()
        {
            m_OriginalTrackingPos = m_TrackingModule.transform.position;
            m_OriginalTrackingRot = m_TrackingModule.transform.rotation;
            m_OriginalTrackingSettings = (BaseTrackingCameraModuleSettings)m_TrackingModule.GetCurrentSettings();

            m_MainCamera = m_Camera.Cam;
            m_OriginalCulling = m_MainCamera.cullingMask;
            m_OriginalFarClipping = m_MainCamera.farClipPlane;
            var postProcessing = m_MainCamera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
            // Profile and fog are saved only when their components exist; otherwise the fields
            // keep their defaults, null and false.
            if (postProcessing != null)
            {
                m_OriginalPostProcessProfile = postProcessing.profile;
            }
            var globalFog = m_MainCamera.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
            if (globalFog != null)
            {
                m_OriginalGlobalFogEnabled = globalFog.enabled;
            }
            // This line reads the profile only when a PostProcessingBehaviour is on the main camera.
            if (postProcessing != null) m_OriginalPostProcessProfile = m_MainCamera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile;
        }

        private void RestoreOriginalCameraSettings()
        {
            m_MainCamera.cullingMask = m_OriginalCulling;
            m_MainCamera.farClipPlane = m_OriginalFarClipping;
            // Each component is looked up again here and restored only if it is on the main camera
            // now.
            var postProcessing = m_MainCamera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
            if (postProcessing != null)
            {
                postProcessing.profile = m_OriginalPostProcessProfile;
            }
            var globalFog = m_MainCamera.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
            if (globalFog != null)
            {
                globalFog.enabled = m_OriginalGlobalFogEnabled;
            }
            if (postProcessing != null) m_MainCamera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile = m_OriginalPostProcessProfile;
        }

        public void UntrackAllObjects()
        {
            // Clears the tracking module's target list; nothing here adds them back.
            m_TrackingModule.RemoveAllTrackedObjects();
        }

        public void SwitchToOutroCamera()
        {
            CopyCameraSettings(m_OutroCamera);
            LoadModule(m_OutroCamera);
        }
    }
}
