/*
 * Camera controller for the Pass scene. In Awake, if FlowManager returns hand-off info, it loads
 * that controller's next-or-current module with 0 where the walk module uses 1, then switches to
 * the walk module. Start runs after Awake and repeats the hand-off load. SetFocusOnFox moves to
 * the fox module using the rules' FoxTransitionDuration.
 */
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Pass
{
    public class PassCameraController : BaseGameCameraController, IPassSceneContextInjector
    {
        [SerializeField] BaseCameraModule m_WalkCameraModule;
        [SerializeField] BaseCameraModule m_FoxCameraModule;


        public PassServerSceneContext PassSceneContext { get; set; }

        protected override void Start()
        {
            base.Start();
            // Start runs after Awake, so this load comes after the walk module requested in Awake.
            AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();

            if (handOffInfo != null)
            {
                m_StartModule = handOffInfo.CameraController.NextOrCurrentModule;
                LoadModule(handOffInfo.CameraController.NextOrCurrentModule, 0, null);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();

            if (handOffInfo != null)
            {
                m_StartModule = handOffInfo.CameraController.NextOrCurrentModule;
                LoadModule(handOffInfo.CameraController.NextOrCurrentModule, 0, null);
            }

            SetFocusOnWalk();
        }

        public void SetFocusOnWalk()
        {
            // Passes 1 where the hand-off load passes 0.
            LoadModule(m_WalkCameraModule, 1);
        }

        public void SetFocusOnFox()
        {           
            LoadModule(m_FoxCameraModule, PassRules.Instance.FoxTransitionDuration);
        }
    }
}
