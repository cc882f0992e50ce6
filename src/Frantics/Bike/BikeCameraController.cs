/*
 * Switches the bike level's view between camera modules (start line, race tracking, tutorial, fox
 * and win) through the base LoadModule. It mirrors the controller's tracked objects into both the
 * race and start-line tracking modules. While in ROUND it drives the race camera's field of view
 * from a rules curve. While in PRACTICE it keeps the tutorial focus point at the average position
 * of the tutorial drive camera's targets. Awake must inject the scene context before it reads the
 * track indicator, and ResetFOV restarts the FOV curve.
 */
using UnityEngine;
using Frantics.Core;
using LansaRex.CameraSystem;
using DG.Tweening;


namespace Frantics.Bike
{
	public class BikeCameraController : BaseGameCameraController, IBikeSceneContextInjector
	{
		/// <summary>
		/// Chooses which start-line module SetStartLineCam loads: the tracking one when true, the
		/// fixed one when false.
		/// </summary>
		[SerializeField] private bool m_UseTrackingStartLineCamera = true;
		[SerializeField] private BaseTrackingCameraModule m_TrackingCamera;
		[SerializeField] private BaseTrackingCameraModule m_StartLineTrackingCamera;
		[SerializeField] private BaseCameraModule m_StartLineCamera;

		[SerializeField] private BaseCameraModule m_TutorialLineStartCamera;
		[SerializeField] private BaseCameraModule m_TutorialLineEndCamera;
		[SerializeField] private BaseTrackingCameraModule m_TutorialDriveCamera;
		[SerializeField] private Transform TutorialFocusPoint;

		[SerializeField] private BaseCameraModule m_FoxCamera;
		[SerializeField] private BaseTrackingCameraModule m_WinCamera;
		
		/// <summary>
		/// Fallback target for the win camera when no player is alive; Awake sets it to the track
		/// indicator.
		/// </summary>
		private GameObject  m_TrackedObject;

		/// <summary>
		/// Seconds along the CameraFOVKiller curve; it grows each frame in ROUND and ResetFOV sets
		/// it back to zero.
		/// </summary>
		private float m_FOVZoomTime;

		private bool m_ShouldBeTracking;

		public BikeServerSceneContext BikeSceneContext { get; set; }

		/// <summary>
		/// Setting this rebuilds the tracking modules at once, so false leaves both of them with no
		/// targets.
		/// </summary>
		public bool ShouldBeTracking
		{
			set
			{
				m_ShouldBeTracking = value;
				UpdateTrackedObjects();
			}

			get { return m_ShouldBeTracking; }
		}

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
			// Sets the field rather than the property, so Awake does not rebuild the tracked
			// lists.
			m_ShouldBeTracking = true;
			m_TrackedObject = BikeSceneContext.TrackManager.TrackIndicator;
		}
		
		public void SetStartTutorialCam(float duration)
		{
			LoadModule(m_TutorialLineStartCamera);
			// The start module loads with no duration argument, then the end module loads with the
			// given interpolation duration, so the view moves toward the end framing over that
			// time.
			LoadModule(m_TutorialLineEndCamera, interpolationDuration: duration);
		}
		
		public void SetTutorialDriveCamera(float duration)
		{
			LoadModule(m_TutorialDriveCamera, interpolationDuration: duration);
			BikeSceneContext.CameraEffectsController.FocusOnTarget(TutorialFocusPoint.transform);
		}
        
		public void SetStartLineCam(bool startCamOn, float duration = -1.0f)
		{
			var module = m_UseTrackingStartLineCamera ? m_StartLineTrackingCamera : m_StartLineCamera;
			// Any duration above -1 is used as given, including 0 for an instant cut; -1 or less
			// falls back to BikeRules.CamerasTransitionDuration.
			LoadModule(startCamOn ? module : m_TrackingCamera, duration > -1.0f ? duration : BikeRules.Instance.CamerasTransitionDuration);
			BikeSceneContext.CameraEffectsController.FocusOnTarget(BikeSceneContext.TrackManager.TrackIndicator.transform);
			ResetFOV();
		}

		public void SetRaceCamera(float duration = -1.0f)
		{
			LoadModule(m_TrackingCamera, duration > -1.0f ? duration : BikeRules.Instance.CamerasTransitionDuration);
			ResetFOV();
		}
        
		public void FocusOnFox()
		{
			BikeSceneContext.CameraEffectsController.FocusOnTarget(null);
			LoadModule(m_FoxCamera, 0.45f);
		}

		public void ResetFOV()
		{
			m_FOVZoomTime = 0.0f;
			m_TrackingCamera.SetFOV(BikeRules.Instance.CameraFOVKiller.Evaluate(m_FOVZoomTime));
		}
		
		public void SetFOVLineary(float fov, float duration)
		{
			m_TrackingCamera.PreviewCamera.DOFieldOfView(fov, duration);
		}

		public void Update()
		{
			if(BikeSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
			{
				// The curve is read at the accumulated round time, so three seconds into a round
				// it evaluates CameraFOVKiller at 3.
				m_FOVZoomTime += Time.deltaTime;
				m_TrackingCamera.SetFOV(BikeRules.Instance.CameraFOVKiller.Evaluate(m_FOVZoomTime));
			}

			if (BikeSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.PRACTICE 
			    && m_TutorialDriveCamera.TrackedObjectCount > 0 && TutorialFocusPoint != null)
			{
				// Two targets at (0,0,0) and (4,0,2) put the focus point at (2,0,1); the count
				// check above prevents dividing by zero.
				Vector3 p = Vector3.zero;
				for (var i = 0; i < m_TutorialDriveCamera.TrackedObjects.Count; i++)
				{
					p += m_TutorialDriveCamera.TrackedObjects[i].transform.position;
				}

				p /= m_TutorialDriveCamera.TrackedObjectCount;
				TutorialFocusPoint.position = p;
			}
		}

		protected override void OnTrackObject(BaseModularCameraController.TrackObjectEvent e)
		{
		}

		protected override void OnUntrackObject(BaseModularCameraController.UntrackObjectEvent e)
		{
		}

		protected override void TrackedObjectsChanged()
		{
			base.TrackedObjectsChanged();
			UpdateTrackedObjects();
		}

		public void SetTrackedWeight(GameObject o, float weight)
		{
			m_TrackingCamera.UpdateTrackedObjectWeight(o, weight);
			m_StartLineTrackingCamera.UpdateTrackedObjectWeight(o, weight);
		}

		public void UpdateTrackedObjects()
		{
			// Both modules are cleared and refilled at weight 1, so entries are not duplicated,
			// but weights set through SetTrackedWeight are lost on each rebuild.
			m_TrackingCamera.RemoveAllTrackedObjects();
			m_StartLineTrackingCamera.RemoveAllTrackedObjects();
			if (ShouldBeTracking)
			{
				for(int i=0; i < m_TrackedObjects.Count; i++)
				{
					m_TrackingCamera.AddTrackedObject(m_TrackedObjects[i], 1);
					m_StartLineTrackingCamera.AddTrackedObject(m_TrackedObjects[i], 1);
				}
			}
		}

        public void AddTutorialTrackedObject(GameObject trackableObject)
        {
	        // Skips objects already tracked, so repeated calls add each object once.
	        if (m_TutorialDriveCamera.IsTrackingObject(trackableObject)) return;
	        
	        m_TutorialDriveCamera.AddTrackedObject(trackableObject);
        }

        public void RemoveTutorialTrackedObject(GameObject trackableObject)
        {
	        if (m_TutorialDriveCamera.IsTrackingObject(trackableObject))
	        {
		        m_TutorialDriveCamera.RemoveTrackedObject(trackableObject);
	        }
	        
        }

		public void SetWinningCamera()
		{
			m_WinCamera.RemoveAllTrackedObjects();

			// Frames every alive player; with none alive it frames the stored track indicator
			// instead.
			if (BikeSceneContext.SpecificPlayerManager.AlivePlayers.Count >= 1)
			{
				for(int i=0; i < BikeSceneContext.SpecificPlayerManager.AlivePlayers.Count; i++)
				    m_WinCamera.AddTrackedObject(BikeSceneContext.SpecificPlayerManager.AlivePlayers[i].gameObject);
			}
			else
			{
				m_WinCamera.AddTrackedObject(m_TrackedObject);
			}

			if (m_WinCamera != null)
			{
				LoadModule(m_WinCamera, 1, AnimationCurve.EaseInOut(0, 0, 1, 1));
			}
		}
	}
}
