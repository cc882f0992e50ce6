/*
 * Switches the Psycho camera between modules: a tracking shot of an exploding donut, near and far
 * shots around a stored focus transform, and a per-round module. Each switch goes through the base
 * LoadModule with a duration. The fox shots need SetFoxFocusTransform called first, and the
 * context injected in Awake.
 */
using Frantics.Core;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Psycho
{
	public class PsychoCameraController : BaseGameCameraController, IPsychoSceneContextInjector
	{
		public PsychoSceneContext PsychoSceneContext { get; set; }

		[SerializeField] private Transform m_MainCameraFocusPoint;

		[SerializeField] private BaseCameraModule m_FoxNearCamera;
		[SerializeField] private BaseCameraModule m_FoxFarCamera;

		[SerializeField] private RelativeTrackingCameraModule m_EndCameraModule;
		Transform m_FoxFocusTransform;

		[SerializeField] private float m_RoundCameraTransitionDuration;

		protected override void Awake()
		{
			base.Awake();

			this.Inject(this.gameObject);
		}

		protected override void Start()
		{
			base.Start();
		}

		public void FocusOnExplodingDonut(PsychoDonut explodingDonut)
		{

			m_EndCameraModule.RemoveAllTrackedObjects();
			// Clears earlier targets so the shot tracks only this donut.
			m_EndCameraModule.AddTrackedObject(explodingDonut.cachedGameObject, 1.0f);
			LoadModule(m_EndCameraModule, PsychoRules.Instance.ZoomOnExplodingDonutDuration);
		}

		public void SetFoxFocusTransform(Transform foxFocusTransform)
		{
			m_FoxFocusTransform = foxFocusTransform;
		}

		public void LoadFoxFarCamera()
		{
			PsychoSceneContext.CameraEffectsController.FocusOnTarget(m_FoxFocusTransform, -1);

			LoadModule(m_FoxFarCamera, 0);
		}

		public void LoadFoxNearCamera()
		{
			PsychoSceneContext.CameraEffectsController.FocusOnTarget(m_FoxFocusTransform, -1);

			LoadModule(m_FoxNearCamera, 2f);
		}

		public void SetRoundCamera(BaseCameraModule roundCameraModule)
		{
			// A null module falls back to the start module at once.
			if (roundCameraModule == null)
			{
				LoadModule(m_StartModule, 0.0f);
				return;
			}

			LoadModule(roundCameraModule, m_RoundCameraTransitionDuration);
		}
	}
}
