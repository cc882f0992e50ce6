/*
 * Switches the Chu camera between modules. The two main tracking modules, normal and wide, get
 * their X axis clamped from rule values before loading. Tracked objects are mirrored into both
 * main modules, so either one can be loaded with the same targets. The controller listens for the
 * ground-reached event and then asks for the end camera with a 3 second blend.
 */
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuCameraController : Core.BaseGameCameraController, IChuSceneContextInjector
	{
		#region Variables

		[SerializeField]
		private BaseCameraModule m_StartupCamera;

		[SerializeField]
		private BaseTrackingCameraModule m_MainCameraModule;
		[SerializeField]
		private BaseTrackingCameraModule m_MainCameraModuleWide;

		[SerializeField]
		private BaseCameraModule m_RoundEndModule;
		[SerializeField]
		private BaseTrackingCameraModule m_RoundEndTrackingModule;

		public ChuServerSceneContext ChuSceneContext { get; set; }
		#endregion

		#region Life Cycle
		protected override void Awake()
		{
			base.Awake();
			IChuSceneContextInjectorExtensions.Inject(this, gameObject);
		}

		protected override void Start()
		{
			base.Start();
			// Register to the event that the player has reached the ground
			GalvoNor.KNEvents.Instance.AddListener<ChuPlayerMovementFrame.MovementFrameReachedGround>(OnReachedGround);
		}

        #endregion

        public void SetMainCamera()
        {
			D.GameLog("Set to non-wide camera.", null);
            // The cast assumes the module's settings are BaseTrackingCameraModuleSettings; any
            // other type yields null. Example: PlayerLocalXBound 10 and
            // CameraClampPercentageXBound 0.5 give a clamp of (-5, 5).
            var settings = m_MainCameraModule.GetCurrentSettings() as BaseTrackingCameraModuleSettings;
            settings.clampXAxis = true;
            settings.clampXMinMax = new Vector2(-1, 1) * ChuRules.Instance.PlayerLocalXBound * ChuRules.Instance.CameraClampPercentageXBound;
            m_MainCameraModule.LoadSettings(settings);
			// Settings are pushed back into the module before it is loaded, so the clamp is in
			// place when it becomes active.
			this.LoadModule(m_MainCameraModule);
        }
		public void SetMainCameraWide()
		{
			D.GameLog("Set to wide camera.", null);
			var settings = m_MainCameraModuleWide.GetCurrentSettings() as BaseTrackingCameraModuleSettings;
			settings.clampXAxis = true;
			settings.clampXMinMax = new Vector2(-1, 1) * ChuRules.Instance.PlayerLocalXBound * ChuRules.Instance.CameraClampPercentageXBound;
			m_MainCameraModuleWide.LoadSettings(settings);
			this.LoadModule(m_MainCameraModuleWide);
		}

        #region Actions
        public void SetStartCamera()
        {
            // A zero interpolation duration switches to the start module without a blend.
            LoadModule(m_StartModule, 0.0f);
        }
        public void SetStartupCamera(float interpolationDuration = 1.0f)
        {
            LoadModule(m_StartupCamera, interpolationDuration);
        }

		[ContextMenu("SetEndCamera")]
		public void SetEndCamera(float interpolationDuration = 1.0f)
        {
		}
		#endregion

		#region Events
		protected override void OnTrackObject(BaseModularCameraController.TrackObjectEvent e)
        {
            // Both main modules get the object only if m_TrackedObjects lacks it at this point;
            // base.OnTrackObject runs after this check.
            if (!m_TrackedObjects.Contains(e.obj))
            {
                m_MainCameraModule.AddTrackedObject(e.obj, 1.0f);
                m_MainCameraModuleWide.AddTrackedObject(e.obj, 1.0f);
			}
			base.OnTrackObject(e);
		}

		protected override void OnUntrackObject(BaseModularCameraController.UntrackObjectEvent e)
		{
			// This mirrors OnTrackObject. The object is removed from both modules only if it is
			// currently tracked, and the check comes before the base call.
			if (m_TrackedObjects.Contains(e.obj))
			{
				m_MainCameraModule.RemoveTrackedObject(e.obj);
				m_MainCameraModuleWide.RemoveTrackedObject(e.obj);
			}
			base.OnUntrackObject(e);
		}

		private void OnReachedGround(ChuPlayerMovementFrame.MovementFrameReachedGround e)
		{
			SetEndCamera(3f);
		}

        #endregion
    }
}
