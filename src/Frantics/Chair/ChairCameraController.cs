/*
 * Camera control for the Chair level, built on the swing camera controller, that switches between
 * camera modules for the fox intro, gameplay and aiming. Each switch calls LoadModule with a blend
 * duration and an optional curve. It also sets or clears the focus target on the scene's camera
 * effects controller. The current aim module is remembered so that tracked objects can later be
 * removed from it.
 */
using LansaRex.CameraSystem;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.TheFox;

namespace Frantics.Chair
{
    public class ChairCameraController : FoxOnSwingCameraController, IChairSceneContextInjector
    {
        public ChairSceneContext ChairSceneContext { get; set; }

        [SerializeField]
        private BaseCameraModule m_FoxIntroCameraModule = null;

        [SerializeField]
        private BaseCameraModule m_GameplayCameraModule = null;


        private BaseCameraModule m_CurrentAimCamera = null;

        [SerializeField]
        private Transform m_Fox = null;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            GalvoNor.KNEvents.Instance.AddListener<ServerPlayerManager.PlayersInitializedEvent>(OnPlayersInitialized);


        }

        private void OnPlayersInitialized(ServerPlayerManager.PlayersInitializedEvent e)
        {

        }

        /// <summary>
        /// ContextMenu lets this run from the Inspector, using the default duration 0.
        /// </summary>
        [ContextMenu("SetFoxIntroCamera")]
        public override void SetFoxIntroCamera(float duration = 0f)
        {
            LoadModule(m_FoxIntroCameraModule, duration, null);
            SceneContext.CameraEffectsController.FocusOnTarget(m_Fox);
        }

        [ContextMenu("SetGamePlayCamera")]
        public override void SetGamePlayCamera(float duration = 0f)
        {
            SceneContext.CameraEffectsController.FocusOnTarget(null);
            LoadModule(m_GameplayCameraModule, duration, null);
        }

        /// <summary>
        /// Gameplay uses the current level's static camera when there is one, and otherwise
        /// m_StartModule.
        /// </summary>
        public void SetGamePlayCamera(float duration = 0f, AnimationCurve interpolationCurve = null)
        {
            SceneContext.CameraEffectsController.FocusOnTarget(null);
            BaseCameraModule cameraModule = m_StartModule;
            // The cast requires the scene's game state to be a ChairGameState.
            ChairGameState state = (ChairGameState)SceneContext.GameState;
            if (state.CurrentLevel != null &&
                state.CurrentLevel.StaticCamera != null)
            {
                cameraModule = state.CurrentLevel.StaticCamera;
            }

            LoadModule(cameraModule, duration, interpolationCurve);
        }

        [ContextMenu("SetAimCamera")]
        public void SetAimCamera(BaseCameraModule cameraModule, GameObject[] trackedObjects, float duration = 0, Transform focusPoint = null, AnimationCurve interpolationCurve = null)
        {
            // Only a FollowTrackingCameraModule gets its tracked list replaced by the given
            // objects, each added with the argument 1; other module types load unchanged.
            FollowTrackingCameraModule followModule = cameraModule as FollowTrackingCameraModule;
            if (followModule != null)
            {
                followModule.RemoveAllTrackedObjects();
                // trackedObjects must be non-null when the module is a follow-tracking one.
                for (int i = 0; i < trackedObjects.Length; i++)
                {
                    followModule.AddTrackedObject(trackedObjects[i], 1);
                }
            }
            // This is stored so RemoveTrackingObjectFromAimCamera can reach the same module later.
            m_CurrentAimCamera = cameraModule;
            SceneContext.CameraEffectsController.FocusOnTarget(focusPoint);
            LoadModule(m_CurrentAimCamera, duration, interpolationCurve);
        }

        /// <summary>
        /// This does nothing before any aim camera is set, or when the aim camera is not
        /// follow-tracking.
        /// </summary>
        public void RemoveTrackingObjectFromAimCamera(GameObject obj)
        {
            if (m_CurrentAimCamera != null)
            {
                FollowTrackingCameraModule followModule = m_CurrentAimCamera as FollowTrackingCameraModule;
                if (followModule != null)
                    followModule.RemoveTrackedObject(obj);
            }
        }
    }
}
