/*
 * Switches the Flap scene between the fox, tracking, tutorial and finish-line camera modules, and
 * passes FlapCameraShake events to the base Shake. The shake listener is added in Awake and
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaRex.CameraSystem;
using GalvoNor;
using Frantics.Core;

namespace Frantics.Flap
{
	public class FlapCameraController : BaseGameCameraController
	{
		[SerializeField]
		private BaseCameraModule m_FoxCamera;

		[SerializeField]
		private RelativeTrackingCameraModule m_TrackingCam;

		[SerializeField]
		private BaseCameraModule m_TutorialCam;

		[SerializeField]
		private BaseCameraModule m_FinishLine;
		private bool m_Tracking = false; 

		protected override void Awake()
		{
			base.Awake();
			KNEvents.Instance.AddListener<FlapCameraShake>(OnCameraShake);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<FlapCameraShake>(OnCameraShake);
		}

		private void OnCameraShake(FlapCameraShake e)
		{
			Shake(e.ShakeSettings.intensity, e.ShakeSettings.duration, e.ShakeSettings.dampingCurve);
		}

		public void TrackObject(GameObject toTrack)
		{
			// Replaces the tracked set with this single object and then switches to the tracking
			// camera with no transition.
			List<GameObject> toTrackList = new List<GameObject>()
			{
				toTrack
			};

			m_TrackingCam.Initialise(toTrackList);

			LoadTrackingCamera();
		}

		public void StopTrackingObject(GameObject toNotTrack)
		{
			m_TrackingCam.RemoveTrackedObject(toNotTrack);
		}

		public void AddToCameraSpace(Transform obj)
		{
			// With worldPositionStays false, the object keeps its local offset and so follows the
			// tracking camera.
			obj.SetParent(m_TrackingCam.transform, false);
		}

		public void RemoveFromCameraSpace(Transform obj, Transform toParent)
		{
			// With worldPositionStays true, the object keeps its current world position under the
			// new parent.
			obj.SetParent(toParent, true);
		}

		public void LoadFinishLine(Vector3 position, Transform focusPoint)
		{
			m_FinishLine.cachedTransform.position = position;
			m_CameraEffectsController.FocusOnTarget(focusPoint, -1);
			// The finish-line module loads with a transition duration of 1.
			LoadModule(m_FinishLine, 1);
		}

		public void LoadTutorialCamera()
		{
			LoadModule(m_TutorialCam, 0);
		}

		public void LoadTrackingCamera(float transitionDuration = 0)
		{
			LoadModule(m_TrackingCam, transitionDuration);
		}

		public void LoadFoxCamera(float transitionDuration = 0)
		{
			LoadModule(m_FoxCamera, transitionDuration);
		}
	}
}
