/*
 * Additive camera module that makes the camera drift. Each cycle it eases its local position from
 * where it is toward a random point on a sphere of radius m_Magnitude, then picks a new point.
 * Settings round-trip through IdleMovementCameraModuleSettings, and the first target is chosen
 * when the module is loaded.
 */
using UnityEngine;
using LansaRex.CameraSystem;

namespace LansaRex.CameraSystem
{
	public class IdleMovementCameraModule : BaseAdditiveCameraModule
	{
		private float m_Timer;
		private float m_CurInterval;

		[SerializeField] private float m_Magnitude = 0.1f;
		[SerializeField] private float m_NewPositionInterval = 3f;
		[SerializeField] private float m_NewPositionIntervalRandomDeviation = 1f;

		[SerializeField] private AnimationCurve m_RelativePositionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		private Vector3 m_StartLocalPosition = Vector3.zero;
		private Vector3 m_TargetLocalPosition = Vector3.zero;

		public override BaseCameraModuleSettings GetCurrentSettings()
		{
			IdleMovementCameraModuleSettings returnsettings = new IdleMovementCameraModuleSettings()
			{
				magnitude = m_Magnitude,
				relativePositionCurve = m_RelativePositionCurve,
				newPositionInterval = m_NewPositionInterval,
				newPositionIntervalRandomDeviation = m_NewPositionIntervalRandomDeviation
			};

			return returnsettings;
		}

		public override void LoadSettings(BaseCameraModuleSettings settings)
		{
			// The cast throws InvalidCastException if settings of another module type are passed.
			IdleMovementCameraModuleSettings loadedSettings = (IdleMovementCameraModuleSettings)settings;

			m_Magnitude = loadedSettings.magnitude;
			m_RelativePositionCurve = loadedSettings.relativePositionCurve;
			m_NewPositionInterval = loadedSettings.newPositionInterval;
			m_NewPositionIntervalRandomDeviation = loadedSettings.newPositionIntervalRandomDeviation;
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			SetNewTargetLocalPosition();
		}

		private void SetNewTargetLocalPosition()
		{
			// Starting from the current position keeps the motion continuous from one cycle to the
			// next.
			m_StartLocalPosition = transform.localPosition;
			m_TargetLocalPosition = Random.onUnitSphere * m_Magnitude;

			m_Timer = 0;
			// Each interval is the base plus a uniform offset within plus or minus the deviation.
			// With 3 and 1, every cycle lasts between 2 and 4 seconds.
			m_CurInterval = m_NewPositionInterval + (Random.value - 0.5f) * 2 * m_NewPositionIntervalRandomDeviation;
		}

		public override void UpdateModule()
		{
			base.UpdateModule();

			m_Timer += Time.deltaTime;

			float relativeElapsedTime = Mathf.Clamp01(m_Timer / m_CurInterval);
			transform.localPosition = m_StartLocalPosition + (m_TargetLocalPosition - m_StartLocalPosition) * m_RelativePositionCurve.Evaluate(Mathf.Clamp01(relativeElapsedTime));

			// The new cycle starts from the point just reached.
			if (relativeElapsedTime >= 1)
				SetNewTargetLocalPosition();
		}
	}
}
