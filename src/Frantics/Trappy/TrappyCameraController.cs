/*
 * Switches the game camera between a fox intro view, the gameplay view and a win view by loading
 * camera modules through the base controller. Awake makes the win camera track the configured
 * object and points the win depth-of-field focus at it, so the win view is ready before
 * SetWinningCamera is called.
 */
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Trappy
{
    public class TrappyCameraController : Frantics.Core.BaseGameCameraController, ITrappySceneContextInjector
    {
        [Header("Fox intro Camera")]
        [SerializeField]
        private BaseCameraModule m_FoxIntroCameraModule;
        [SerializeField]
        private Transform m_Fox;
        [SerializeField]
        private BaseTrackingCameraModule m_WinCamera;
        [SerializeField]
        private DOFSetting m_WinDofFocus;
        [SerializeField]
        private GameObject m_TrackedObject;

        public TrappySceneContext Trappy { get; set; }

        protected override void Awake()
        {
            base.Awake();    
            this.Inject(gameObject);

            m_WinCamera.AddTrackedObject(m_TrackedObject);
            m_WinDofFocus.OverrideFocusTarget = m_TrackedObject.transform;
        }

        
        [ContextMenu("SetFoxIntroCamera")]
        public void SetFoxIntroCamera()
        {
            LoadModule(m_FoxIntroCameraModule, 0.4f);
            
            // Relies on the scene context that Awake injected.
            Trappy.CameraEffectsController.FocusOnTarget(m_Fox);
        }

        
        [ContextMenu("SetGamePlayCamera")]
        public void SetGamePlayCamera(float duration = 0)
        {
            // m_StartModule comes from the base controller; the default duration of 0 is passed
            // straight to LoadModule.
            LoadModule(m_StartModule, duration);
        }

        public void SetWinningCamera(float duration = 0)
        {
            LoadModule(m_WinCamera , duration);
        }
        
    }
}
