/*
 * Switches the Bouncy level camera between the fox intro, gameplay tracking and round-result
 * views. Awake injects the scene context and listens for game start, and Start shows the fox intro
 * unless the level is a tutorial. When this level starts, the gameplay module is given every
 * player object plus a center object to track. Track and untrack events are mirrored to
 * m_GameCamera. The round-result view frames only living players and is cleared when gameplay
 * resumes.
 */
using System.Linq;
using static Frantics.Core.SceneLoader;
using Frantics.TheFox;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;
using UnityEngine.Serialization;

namespace Frantics.Bouncy
{
    public class BouncyCameraController : FoxOnSwingCameraController, IBouncySceneContextInjector
    {
        public BouncySceneContext BouncySceneContext { get; set; }

        [SerializeField]
        private BaseTrackingCameraModule m_GameCamera;
        [SerializeField]
        private BaseCameraModule m_FoxIntroCameraModule;
        [SerializeField]
        private GameObject m_CenterObject;
        [SerializeField]
        private Transform m_Fox;

        [Header("Round result")]
        [SerializeField]
        private BaseTrackingCameraModule m_RoundResultCamera;
        [SerializeField]
        private float m_RoundResultTransitionDuration = 0.25f;


        protected override void Awake()
        {
            base.Awake();
            
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<StartGameEvent>(OnStartLevel);
        }
        protected override void Start()
        {
            base.Start();
            if (!BouncySceneContext.Config.IsTutorial)
            {
                LoadModule(m_FoxIntroCameraModule);
            }
            
           
        }

        private void OnStartLevel(StartGameEvent e)
        {
            // Start events for other levels are ignored.
            if (e.LevelId != SceneContext.LevelId)
            {
                return;
            }
            var trackableObjects = SceneContext.PlayerManager.GetPlayerGameObjects();
            // The center object is tracked alongside the players. m_StartModule must be a
            // RelativeTrackingCameraModule, or the cast below throws.
            trackableObjects.Add(m_CenterObject);
            ((RelativeTrackingCameraModule)m_StartModule).Initialise(trackableObjects);
        }

        protected override void OnTrackObject(BaseModularCameraController.TrackObjectEvent e)
        {
            base.OnTrackObject(e);
            // Every object tracked here is also added to m_GameCamera, and OnUntrackObject removes
            // it again.
            m_GameCamera.AddTrackedObject(e.obj, 1);
        }

        protected override void OnUntrackObject(BaseModularCameraController.UntrackObjectEvent e)
        {
            base.OnUntrackObject(e);
            m_GameCamera.RemoveTrackedObject(e.obj);
        }

        [ContextMenu("SetFoxIntroCamera")]
        public override void SetFoxIntroCamera(float duration = 0.0f)
        {
            LoadModule(m_FoxIntroCameraModule, duration);
            SceneContext.CameraEffectsController.FocusOnTarget(m_Fox, -1);
        }

        [ContextMenu("SetGamePlayCamera")]
        public override void SetGamePlayCamera(float duration = 0.0f)
        {
            LoadModule(m_StartModule, duration);
            SceneContext.CameraEffectsController.FocusOnTarget(m_CenterObject.transform, -1);
            
            // Clears the round-result targets so the next round result starts from the players
            // alive at that time.
            m_RoundResultCamera.RemoveAllTrackedObjects();
        }

        [ContextMenu("SetRoundCamera")]
        public void SetRoundResultCamera()
        {
            var alivePlayers = SceneContext.PlayerManager.AlivePlayers.Select(p=>p.cachedGameObject).ToList();
            // With nobody alive, the current camera module stays loaded.
            if (alivePlayers.Count == 0)
                return;
            
            m_RoundResultCamera.Initialise(alivePlayers);
            LoadModule(m_RoundResultCamera, m_RoundResultTransitionDuration);

        }
    }
}
