/*
 * Post-processing modular camera controller that looks up its scene context in Awake. In Start,
 * when the configuration is a tutorial and a start module is assigned, it loads that module.
 */
using UnityEngine;
using GalvoNor;
using LansaRex.CameraSystem;

namespace Frantics.Core
{
    public class BaseGameCameraController : PostProcessModularCameraController, ISceneContextInjector
    {
        [SerializeField] protected BaseCameraModule m_StartTutorialModule;
        
        public ServerSceneContext SceneContext
        {
            get;
            set;
        }

        protected override void Awake()
        {
            base.Awake();

            // Injection runs in Awake so that SceneContext is set before Start reads it.
            SceneContextInjectorExtensions.Inject(this, this.gameObject);
        }

        protected override void Start()
        {
            base.Start();

            // If SceneContext is still null here, reading Config throws.
            if (SceneContext.Config.IsTutorial && m_StartTutorialModule != null)
            {
                this.LoadModule(m_StartTutorialModule);
            }
        }
    }
}
