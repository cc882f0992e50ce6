/*
 * Camera controller for the Prison level. On start it takes over the camera module left by the
 * previous scene when a hand-off exists. Its public setters switch between inspector-assigned
 * modules for the main view, the anvil, the fox and the result.
 */
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Prison
{
    public class PrisonCameraController : BaseGameCameraController
    {
        [SerializeField]
        private BaseCameraModule m_MainCameraModule = null;
        [SerializeField]
        private BaseCameraModule m_AnvilZoomCameraModule = null;
        [SerializeField]
        private BaseCameraModule m_FoxZoomCameraModule = null;
        [SerializeField]
        private BaseCameraModule m_FoxFinalZoomCameraModule = null;
        [SerializeField]
        private BaseCameraModule m_FoxStartCameraModule = null;
        [SerializeField]
        private BaseCameraModule m_EndResultCameraModule = null;

        protected override void Start()
        {
            base.Start();

            AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();
            // Without a hand-off, the start module from the base class is kept.
            if (handOffInfo != null)
            {
                m_StartModule = handOffInfo.CameraController.NextOrCurrentModule;
                // The previous scene's next-or-current module is loaded with a second argument of
                // 0, where the setters below pass 0.5 to 3.
                LoadModule(handOffInfo.CameraController.NextOrCurrentModule, 0.0f);
            }
        }

        public void SetMainCamera()
        {
            // The main view uses 3, the largest second argument passed by these setters.
            LoadModule(m_MainCameraModule, 3);
        }
        
        public void SetFocusOnAnvil()
        {
            LoadModule(m_AnvilZoomCameraModule, 0.7f);
        }

        public void SetFocusOnFox()
        {
            LoadModule(m_FoxZoomCameraModule, 1.0f);
        }

        public void SetFocusOnFoxStart()
        {
            LoadModule(m_FoxStartCameraModule, 0.5f);
        }

        public void SetFocusOnFoxFinal()
        {
            LoadModule(m_FoxFinalZoomCameraModule, 0.7f);
        }

        public void SetFocusOnResult()
        {
            LoadModule(m_EndResultCameraModule, 0.7f);
        }
    }
}
