/*
 * A camera module component uses its own transform and a disabled preview Camera to describe one
 * view (position, rotation and FOV) for a ModularCamera. SetLoaded stores or clears the owning
 * ModularCamera and then calls the OnLoaded or OnUnloaded hook for subclasses. Awake disables the
 * preview camera and copies the inspector flag into b_Initialised. Start then disables any module
 * still not initialised, so a module created at runtime must set b_Initialised before its Start
 * runs. While enabled, each Update calls UpdateModule, which copies GetFOV into the preview
 * camera.
 */
using UnityEngine;
using GalvoNor;

namespace LansaRex.CameraSystem
{
    [RequireComponent(typeof(Camera))]
    public abstract class BaseCameraModule : BaseGameObject, IBaseCameraModule
    {
        protected bool                   b_Initialised;
        [SerializeField]
        private bool                     b_InitialisedInInspector;
        
        private Camera                   m_PreviewCamera;
        public Camera                    PreviewCamera { get
                                            {
                                                // Unity's overloaded bool test also treats a
                                                // destroyed Camera as missing, so the cache is
                                                // refilled; RequireComponent guarantees a Camera
                                                // exists to fetch.
                                                if (!m_PreviewCamera) m_PreviewCamera = GetComponent<Camera>();
                                                return m_PreviewCamera;
                                            }
        }
        protected ModularCamera          m_ModularCamera;
        
        private bool                     b_Loaded;
        public bool                      Loaded => b_Loaded;

        public abstract void LoadSettings(BaseCameraModuleSettings settings);

        public abstract BaseCameraModuleSettings GetCurrentSettings();

        /// <summary>
        /// The field is updated before the hook runs, so OnLoaded and OnUnloaded overrides already
        /// see the new Loaded state; unloading clears the camera reference whatever argument is
        /// passed.
        /// </summary>
        public void SetLoaded(bool loaded, ModularCamera camera = null)
        {
            b_Loaded = loaded;

            if (b_Loaded)
            {
                m_ModularCamera = camera;
                OnLoaded();
            }
            else
            {
                m_ModularCamera = null;
                OnUnloaded();
            }
        }
        
        protected override void Awake() {
            base.Awake();
            // make sure the preview camera doesnt render
            PreviewCamera.enabled = false;

            // only used in inspector to define if loadable module, otherwise used for runtime created modules
            b_Initialised = b_InitialisedInInspector;
        }

        protected override void Start()
        {
            base.Start();
            // Start runs after Awake, so a module without the inspector flag is disabled here
            // unless b_Initialised was set in between, and its Update stops driving UpdateModule.
            if ( b_Initialised == false ) {
                D.CoreWarning("Camera module: " + gameObject.name + " not initialised.", null);
                enabled = false;
            }
        }

        public virtual void SetPosAndRot(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
        }
        
        public virtual void UpdateModule()
        {
            UpdatePreviewCamera();
        }

        /// <summary>
        /// With the base GetFOV this writes the camera's own value back; subclasses that override
        /// GetFOV get their computed FOV shown in the preview.
        /// </summary>
        protected virtual void UpdatePreviewCamera()
        {
            // setting preview camera since we still give the option to display the preview camera view
            PreviewCamera.fieldOfView = GetFOV();
        }

        protected virtual void Update()
        {
            UpdateModule();
        }

        /// <summary>
        /// Position used as a starting position when initializing view. Might not always be the same as were
        /// the view is initialized in next module.
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetPosition()
        {
            return transform.position;
        }

        public virtual float GetFOV()
        {
            return PreviewCamera.fieldOfView;
        }

        public virtual void SetFOV(float fov)
        {
            PreviewCamera.fieldOfView = fov;
        }

        public virtual Quaternion GetRotation()
        {
            return transform.rotation;
        }
        
        protected virtual void OnLoaded()
        { }

        protected virtual void OnUnloaded()
        { }

        // gizmo debug
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, 1.6f);
        }
    }

    /// <summary>
    /// Concrete module settings derive from this empty type and travel through LoadSettings and
    /// GetCurrentSettings, so callers cast to the concrete type.
    /// </summary>
    public abstract class BaseCameraModuleSettings
    {
    }
}
