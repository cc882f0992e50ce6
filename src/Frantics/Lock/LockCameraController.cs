/*
 * Switches the Lock camera between the main game view and near and far views of a fox focus
 * transform. Each switch loads a module through the base controller and retargets the camera
 * effects focus. SetFoxFocusTransform must be called before either fox camera loads, or the
 * effects focus receives null. The context is injected in Awake, so Start can use it to focus on
 * the main game target.
 */
using UnityEngine;
using Frantics.Core;
using LansaRex.CameraSystem;

namespace Frantics.Lock
{
    public class LockCameraController : BaseGameCameraController, ILockSceneContextInjector
    {
        [SerializeField]
        private BaseCameraModule m_FoxNearCamera;
        [SerializeField]
        private BaseCameraModule m_FoxFarCamera;
        [SerializeField]
        private BaseCameraModule m_GameCamera;

        [SerializeField]
        private Transform m_MainGameFocusTarget;

        private Transform m_FoxFocusTransform;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void Start()
        {
            base.Start();
            LockSceneContext.CameraEffectsController.FocusOnTarget(m_MainGameFocusTarget);
        }

        public void SetFoxFocusTransform(Transform foxFocusTransform)
        {
            m_FoxFocusTransform = foxFocusTransform;
        }

        public void LoadFoxFarCamera()
        {
            LockSceneContext.CameraEffectsController.FocusOnTarget(m_FoxFocusTransform);
            // The far view switches with a zero duration; the near view uses 0.7.
            LoadModule(m_FoxFarCamera, 0.0f);
        }

        public void LoadFoxNearCamera()
        {
            LockSceneContext.CameraEffectsController.FocusOnTarget(m_FoxFocusTransform);
            LoadModule(m_FoxNearCamera, 0.7f);
        }

        public void LoadGameCamera(float transitionDuration)
        {
            LockSceneContext.CameraEffectsController.FocusOnTarget(m_MainGameFocusTarget);
            LoadModule(m_GameCamera, transitionDuration);
        }
    }
}
