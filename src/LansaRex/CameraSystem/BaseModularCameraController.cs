using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace LansaRex.CameraSystem
{
    /// <summary>
    /// The base camera controller offering core base functionality. Most importantly the method "LoadModule"
    /// and propagating tracked objects to registered modules. Extended by BaseUnitCameraController with
    /// expanded listeners and usage for avatar based games.
    ///
    /// Custom base control classes can fully implement their own external interface for their project style and modules
    /// used, while using the modular camera and modules as the backend core.
    ///
    /// A project will typically utilize multiple controller components, swapping entirely out at runtime
    /// with the core modular camera being referenced by all.
    /// </summary>
    public class BaseModularCameraController : BaseGameObject
    {
        [SerializeField]
        [Header("BaseModularCameraController")]
        protected ModularCamera          m_Camera;
        
        [SerializeField]
        protected BaseCameraModule       m_StartModule;
        
        [SerializeField] 
        protected BaseAdditiveCameraModule m_StartAdditiveModule;

        [SerializeField]
        protected List<GameObject>       m_TrackedObjects = new List<GameObject>();
        
        // amount to raise point of interest when tracking objects automatically created at runtime by controller
        [SerializeField] 
        protected Vector3                m_POIOffset = Vector3.up;
        
		// closely tied to gameobject/object naming, an unfortunate limitation
		public class TrackObjectEvent : KNBaseEvent { public GameObject obj;}
		public class UntrackObjectEvent : KNBaseEvent { public GameObject obj;}
		public class ShakeCamera : KNBaseEvent { public float intensity; public float duration; }

		protected override void Awake()
        {
            base.Awake();

            // Without a camera every forwarding call would fail, so the component removes itself;
            // listeners below are still added.
            if (m_Camera == null)
            {
                D.CoreWarning("No camera assigned to modular camera controller: " + gameObject.name, null);
                Destroy(this);
            }
            
            KNEvents.Instance.AddListener<TrackObjectEvent>( OnTrackObject );
            KNEvents.Instance.AddListener<UntrackObjectEvent>( OnUntrackObject );
            KNEvents.Instance.AddListener<ShakeCamera>( OnCameraShake );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<TrackObjectEvent>( OnTrackObject );
            KNEvents.Instance.RemoveListener<UntrackObjectEvent>( OnUntrackObject );
            KNEvents.Instance.RemoveListener<ShakeCamera>( OnCameraShake );
        }


		// public API for tracking logic
		//
        public void SetObjectTracked(GameObject o, bool track) {
			
			var flaggedForUpdate = false;
	        // Adding an object already present or removing an absent one changes nothing and
	        // triggers no update.
	        if (track && !m_TrackedObjects.Contains(o)) {
		        m_TrackedObjects.Add(o);
				flaggedForUpdate = true;
	        }
	        else if ( !track && m_TrackedObjects.Contains(o) ) {
		        m_TrackedObjects.Remove(o);
		        flaggedForUpdate = true;
	        }

			if ( flaggedForUpdate ) {
				TrackedObjectsChanged();
			}
        }

        // override to apply tracking status to modules - un/register current or set as new cur module if based on
        // how module utilizes the objects
        protected virtual void TrackedObjectsChanged() { }
        
        // listen for pois set on specific topics depending on enabled mode
        protected virtual void OnTrackObject(TrackObjectEvent e)
        {
            if (!m_TrackedObjects.Contains(e.obj))
            {
	            m_TrackedObjects.Add(e.obj);
	            TrackedObjectsChanged();
            }
        }

        protected virtual void OnUntrackObject(UntrackObjectEvent e)
        {
            if (m_TrackedObjects.Contains(e.obj))
            {
	            m_TrackedObjects.Remove(e.obj);
	            TrackedObjectsChanged();
            }
        }

        protected override void Start()
        {
            base.Start();
            // Start module loads with zero duration so the first frame is already in place.
            if (m_StartModule != null)
            {
                LoadModule(m_StartModule,0);
            }
            else
            {
                D.CoreWarning("No start module defined in ModularCameraContoller.", null);
            }

            if (m_StartAdditiveModule != null)
            {
                // -1 is passed as the duration for the idle additive module.
                LoadAdditiveModule(m_StartAdditiveModule, -1f);
            }
        }

        public T CreateModule<T>() where T : BaseCameraModule
        {
            GameObject gameObject = new GameObject();
            gameObject.name = typeof(T).ToString();
            // The module is added to a new object that is not parented here; loading places it.
            T tmp = gameObject.AddComponent<T>();
            
            return tmp;
        }

        public void Shake(float intensity, float duration, AnimationCurve curve = null)
        {
            CameraShakeModule tmp = CreateModule<CameraShakeModule>();
            // The true flag marks the module as runtime-made.
            tmp.Initialise(intensity, duration, true, curve);
            m_Camera.LoadAdditiveModule(tmp, duration );
        }

        // forward callbacks to camera
		//
        public void LoadModule(BaseCameraModule module, float interpolationDuration = 0f, AnimationCurve interpolationCurve = null)
        {
	        // load into camera and sanity check execution
	        var res = m_Camera.LoadModule(module, interpolationDuration, interpolationCurve);
            // Subclasses receive the value the camera returns for this load.
            OnModuleStartedLoading(res);
        }

        public void LoadAdditiveModule(BaseAdditiveCameraModule module, float interpolationDuration = -1f)
        {
            // The duration argument is ignored; the camera always gets -1.
            m_Camera.LoadAdditiveModule(module, -1f);
        }

        public void RemoveAdditiveModule(BaseAdditiveCameraModule module)
        {
            m_Camera.RemoveAdditiveModule(module);
        }

        // optional override
        protected virtual void OnModuleStartedLoading(float interpolationDuration) {  }

        /// <summary>
        /// During a blend the incoming module is reported instead of the outgoing one.
        /// </summary>
        public BaseCameraModule NextOrCurrentModule => m_Camera.NextModule != null ? m_Camera.NextModule : m_Camera.CurrentModule;

        public ModularCamera ModularCamera => m_Camera;

        private void OnCameraShake(ShakeCamera e)
        {
            Shake(e.intensity, e.duration);
        }

		// poi's and tracking in agnostic usecases and help function for setting up modular camera for cutscene usage
		//
        protected virtual FixedCameraModule CreatePOIModule(Transform lookAt, float fov)
        {
            GameObject gameObject = new GameObject();
            gameObject.name = "POIFixedModule" + lookAt.gameObject.name;
            FixedCameraModule tmp = gameObject.AddComponent<FixedCameraModule>();
            tmp.transform.position = m_Camera.NonAdditivePosition;
            tmp.GetComponent<Camera>().fieldOfView = fov;
            // Aims from the current non-additive camera position at the target raised by
            // m_POIOffset, so the view is at head height rather than the pivot.
            tmp.transform.rotation = Quaternion.LookRotation((lookAt.position + m_POIOffset - m_Camera.NonAdditivePosition).normalized);

            return tmp;
        }
    }
}
