using UnityEngine;

namespace LansaRex.CameraSystem
{
    /// <summary>
    /// Same base functionality as BaseCameraModule but used to override the final stage transform and does not have to
    /// set camera preview FOV.
    /// </summary>
    public abstract class BaseAdditiveCameraModule : BaseCameraModule
    {
        /// <summary>
        /// Some additive modules should fully unload once faded out
        /// </summary>
        protected bool                   b_DestroyOnUnload;
        
        /// <summary>
        /// Awake and each load reset the offset, so an additive module always starts with no
        /// effect.
        /// </summary>
        protected override void Awake() {
            base.Awake();
           
            // initialize with zero offset
            SetPosAndRot(Vector3.zero, Quaternion.identity);
        }
        
        protected override void OnLoaded()
        {
            base.OnLoaded();
            
            SetPosAndRot(Vector3.zero, Quaternion.identity);
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            
            // Runtime-created modules set this so they do not pile up once removed.
            if (b_DestroyOnUnload)
                Destroy(gameObject);
        }

        // additive modules are set relative to their parent
        public override void SetPosAndRot(Vector3 position, Quaternion rotation)
        {
            // Local values make the module an offset from its parent rather than a world pose.
            transform.localPosition = position;
            transform.localRotation = rotation;
        }

        public override Vector3 GetPosition()
        {
            return transform.localPosition;
        }

        public override Quaternion GetRotation()
        {
            return transform.localRotation;
        }
    }
}
