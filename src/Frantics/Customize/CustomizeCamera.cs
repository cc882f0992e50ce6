/*
 * Moves a customize-scene camera to follow the average position of a list of tracked transforms,
 * using position offsets, look-at offsets and a field of view that depend on how many transforms
 * are tracked. Each Update first applies either a timed shake or a slow random drift around the
 * target. It then updates the point-of-interest look offset and the FOV. Finally it steps position
 * and rotation toward the tracked centre, unless tracking is stopped. Awake needs a Camera on the
 * same GameObject, and all smoothing uses a rate multiplied by Time.deltaTime.
 */
using UnityEngine;
using System.Collections.Generic;

// ==================================================================================
/// <summary>
/// Yolo-cam system
/// - use dynamic position by tracking targets (transforms) over time
/// </summary>
// ==================================================================================
namespace Frantics.Customize
{
	public class CustomizeCamera : MonoBehaviour
	{
		// ============================================================================== DATA

		private List<Transform> m_TrackedTransforms = new List<Transform>();

		[SerializeField]
		private Transform m_StartTransform = null;

		[SerializeField]
		private float m_RotationLerp = 1.0f;
		private Quaternion m_TargetRotation = Quaternion.identity;

		[SerializeField]
		private float m_PositionLerp = 1.0f;
		private Vector3 m_TargetPos = Vector3.zero;
		private bool b_StopTracking;

		private Vector3 m_CenterOfTrackedObjects = Vector3.zero;
		[SerializeField]
		private Vector3 m_PositionOffsetSub4 = new Vector3();
		[SerializeField]
		private Vector3 m_PositionOffsetOver3 = new Vector3();
		private Vector3 m_PositionOffset = new Vector3();
		[SerializeField]
		private Vector3 m_LookAtOffsetSub4 = new Vector3();
		[SerializeField]
		private Vector3 m_LookAtOffsetOver3 = new Vector3();
		private Vector3 m_LookAtOffset = new Vector3();

		[Header("Slight movement")]
		[SerializeField]
		private AnimationCurve m_SlightMovementLerp = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
		[SerializeField]
		private float m_MaxMoveRadius = 1.0f;
		[SerializeField]
		private float m_TimeToNewPosition = 0.5f;

		private float m_SlightMovementTimer = 0.0f;
		private Vector3 m_TargetLocalPos = Vector3.zero;

		[Header("Camera shake")]
		[SerializeField]
		private AnimationCurve m_DampingCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);

		private Vector3 m_CameraShakeStartPosition = Vector3.zero;
		private bool b_CameraShaking = false;
		private float m_CameraShakeTimer = 0.0f;
		private float m_CameraShakeDuration = 0.0f;
		private float m_CameraShakeIntensity = 0.0f;

		private Vector3 m_POIPosition = Vector3.zero;
		private Vector3 m_POIOffset = Vector3.zero;
		[SerializeField, Header("Point of interest")]
		private float m_POIDuration = 3.0f;
		[SerializeField]
		private AnimationCurve m_POICurve = AnimationCurve.Linear(0.0f, 0.0f, 0.0f, 0.0f);
		private float m_POITimer = 0.0f;

		[Header("FOV")]
		[SerializeField]
		private List<float> m_TargetFOVForNumPlayer = new List<float>();
		[SerializeField]
		private float m_FOVLerpRate = 5.0f;
		private float m_TargetFOV = 0.0f;

		private Camera m_Camera;


		/// <summary>
		/// Each added transform selects the FOV entry at index count-1, clamped to the list: with 3
		/// entries and 5 tracked transforms, entry 2 is used. The offsets switch to the Over3 set
		/// from the fourth transform on. With an empty FOV list neither the FOV nor the offsets
		/// change. Adding the same transform twice weights it twice in the average.
		/// </summary>
		public void AddTrackedObject(Transform trackedObj)
		{
			m_TrackedTransforms.Add(trackedObj);
			if (m_TargetFOVForNumPlayer.Count > 0)
			{
				SetTargetFOV(m_TargetFOVForNumPlayer[Mathf.Clamp(m_TrackedTransforms.Count - 1, 0, m_TargetFOVForNumPlayer.Count - 1)]);

				if (m_TrackedTransforms.Count > 3)
				{
					m_PositionOffset = m_PositionOffsetOver3;
					m_LookAtOffset = m_LookAtOffsetOver3;
				}
				else
				{
					m_PositionOffset = m_PositionOffsetSub4;
					m_LookAtOffset = m_LookAtOffsetSub4;
				}
			}
		}

		private void Awake()
		{
			if (m_StartTransform != null)
			{
				transform.position = m_StartTransform.position;
				transform.rotation = m_StartTransform.rotation;
			}

			// Picks the first drift target before any Update runs.
			NewIdlePosition();

			m_Camera = GetComponent<Camera>();

			// Starting from the current FOV keeps UpdateFOV still until a tracked object sets a
			// target.
			m_TargetFOV = m_Camera.fieldOfView;
		}

		void NewIdlePosition()
		{
			// A random point in the unit circle, scaled by m_MaxMoveRadius, gives an offset only
			// in world x and y.
			Vector2 target = Random.insideUnitCircle;
			m_TargetLocalPos = new Vector3(target.x, target.y, 0.0f) * m_MaxMoveRadius;
			m_SlightMovementTimer = 0.0f;
		}

		void UpdateSlightMovement()
		{
			// The curve is sampled on the timer normalised to m_TimeToNewPosition. With the
			// default 1-to-0 line, at 0.25 s of 0.5 s the pull is 0.5 of the remaining distance
			// per second, fading to nothing before a new point is picked. Before any tracking
			// m_TargetPos is zero, so the drift pulls toward the world origin.
			float force = m_SlightMovementLerp.Evaluate(m_SlightMovementTimer / m_TimeToNewPosition);
			Vector3 dir = (m_TargetPos + m_TargetLocalPos) - transform.position;

			transform.position += dir * force * Time.deltaTime;
			m_SlightMovementTimer += Time.deltaTime;

			if (m_SlightMovementTimer > m_TimeToNewPosition)
			{
				NewIdlePosition();
			}
		}

		private void SetTargetFOV(float fov)
		{
			m_TargetFOV = fov;
		}

		private void Update()
		{
			if (b_CameraShaking)
			{
				m_CameraShakeTimer += Time.deltaTime;

				float shakeForce = m_DampingCurve.Evaluate(m_CameraShakeTimer / m_CameraShakeDuration);
				// The same random displacement is added on all three axes and scaled by the
				// damping curve: intensity 1.5, duration 0.5 and the default curve give at most
				// ±0.75 at 0.25 s. Position is rebuilt from the stored start each frame, so
				// tracking steps made during a shake do not accumulate.
				transform.localPosition = m_CameraShakeStartPosition + Vector3.one * (m_CameraShakeIntensity * (UnityEngine.Random.value * 2.0f - 1.0f) * shakeForce);

				if (m_CameraShakeTimer >= m_CameraShakeDuration)
				{
					b_CameraShaking = false;
					// Restores the rest position that StartShake saved.
					transform.localPosition = m_CameraShakeStartPosition;
				}
			}
			else
			{
				// Drift is paused while the camera shakes.
				UpdateSlightMovement();
			}

			UpdatePOIPosition();
			UpdateFOV();

			if (!b_StopTracking && m_TrackedTransforms.Count > 0)
			{
				UpdateCenterOfTrackedObjects();

				m_TargetPos = m_CenterOfTrackedObjects + m_PositionOffset;
				// Keeping the current z means that tracking moves the camera only in x and y.
				m_TargetPos.z = transform.position.z;

				// This is an exponential approach: each frame closes m_PositionLerp times
				// deltaTime of the gap, so a rate of 1.0 with a 0.02 s frame closes 2%.
				transform.position += (m_TargetPos - transform.position) * m_PositionLerp * Time.deltaTime;

				// The POI offset bends the look target toward the point of interest.
				m_TargetRotation = Quaternion.LookRotation((m_CenterOfTrackedObjects + m_LookAtOffset + m_POIOffset) - transform.position);
				transform.rotation = Quaternion.Lerp(transform.rotation, m_TargetRotation, m_RotationLerp * Time.deltaTime);
			}
		}

		public void StopTracking(bool stop)
		{
			// Only position and rotation tracking stop; shake, drift, FOV and POI keep updating.
			b_StopTracking = stop;
		}

		private void UpdateFOV()
		{
			// With rate 5 and a 0.02 s frame, each frame closes 10% of the gap to the target FOV.
			m_Camera.fieldOfView += (m_TargetFOV - m_Camera.fieldOfView) * m_FOVLerpRate * Time.deltaTime;
		}

		private void UpdatePOIPosition()
		{
			m_POITimer += Time.deltaTime;

			// This uses the centre from the previous frame, because tracking recomputes it after
			// this call. A curve value of 1 puts the look target fully on the POI, while 0 leaves
			// it unchanged.
			Vector3 lookAtPos = m_CenterOfTrackedObjects + m_LookAtOffset;
			m_POIOffset = (m_POIPosition - lookAtPos) * m_POICurve.Evaluate(m_POITimer / m_POIDuration);
		}

		private void UpdateCenterOfTrackedObjects()
		{
			// Only called with a non-empty list, so the count divisor is never zero. Every entry's
			// position is read, so a null or destroyed entry throws.
			m_CenterOfTrackedObjects = Vector3.zero;

			for (int i = 0; i < m_TrackedTransforms.Count; ++i)
			{
				m_CenterOfTrackedObjects += m_TrackedTransforms[i].position;
			}

			m_CenterOfTrackedObjects /= m_TrackedTransforms.Count;
		}

		[ContextMenu("DebugCameraShake")]
		private void DebugStartShake()
		{
			StartShake(1.5f, 0.5f);
		}

		[ContextMenu("DebugTriggerPOI")]
		private void DebugTriggerPOI()
		{
			TriggerPointOfInterest(Vector3.right * 5.0f);
		}

		public void TriggerPointOfInterest(Vector3 worldPos)
		{
			// Resetting the timer restarts the POI curve from its beginning.
			m_POITimer = 0.0f;
			m_POIPosition = worldPos;
		}

		public void StartShake(float intensity, float duration)
		{
			// The rest position is captured only when no shake is running, so a shake started
			// mid-shake still returns to the original position; intensity, duration and timer are
			// always replaced.
			if (!b_CameraShaking)
			{
				m_CameraShakeStartPosition = transform.localPosition;
			}
			b_CameraShaking = true;
			m_CameraShakeIntensity = intensity;
			m_CameraShakeTimer = 0.0f;
			m_CameraShakeDuration = duration;
		}
	}
}
