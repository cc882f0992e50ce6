/*
 * Draws the predicted ballistic arc of a launch from this transform along its forward axis at
 * speed Power under downward gravity, cut off at the first collider in m_CollisionLayerMask.
 * Update shows the LineRenderer and rebuilds the arc each frame while Power is above zero, and
 * hides it otherwise. ComputeHitPoint repeats the same stepping to return where the arc lands.
 */
using UnityEngine;
using GalvoNor;
using System;

namespace Frantics.Kings {
	public class KingsTrajectoryLine : ExtendedMonoBehaviour {

		#region MemberVars
		#region Editor exposed

		[SerializeField] private LineRenderer lineRenderer;
		[SerializeField] private float m_Power = 0.0f;
		[SerializeField] private LayerMask m_CollisionLayerMask;

		[SerializeField] private int m_TrajectorySteps = 20;
		[SerializeField] private float m_Gravity = 9.81f;

		#endregion Editor exposed

		#region Internal

		#endregion Internal
		#endregion
		#region Properties

		public float Power {
			get {
				return m_Power;
			}

			set {
				m_Power = value;
			}
		}

		#endregion

		#region MonoBehaviour

		protected override void Start() {
			base.Start();

			lineRenderer.useWorldSpace = true;
		}

		void Update() {
			if (m_Power > 0.0f) {
				lineRenderer.enabled = true;

				UpdateTrajectory(transform.position, transform.forward * m_Power, Vector3.down * m_Gravity);
			} else {
				lineRenderer.enabled = false;
			}
		}

		/// <summary>
		/// Calculates the trajectory for throwing ball
		/// </summary>
		/// <param name="initialPosition"></param>
		/// <param name="initialVelocity"></param>
		/// <param name="gravity"></param>
		void UpdateTrajectory(Vector3 initialPosition, Vector3 initialVelocity, Vector3 gravity) {
			int numSteps = m_TrajectorySteps;
			// Each step covers about one unit of initial travel: power 10 gives 0.1 s steps, so 20
			// steps span 2 s of flight. Update only calls this with Power above zero.
			float timeDelta = 1.0f / initialVelocity.magnitude;
			lineRenderer.positionCount = numSteps;

			RaycastHit hit;

			Vector3 nextPosition;

			Vector3 position = initialPosition;
			Vector3 velocity = initialVelocity;

			for (int i = 0; i < numSteps; ++i) {
				// The point is written before the collision test, so a hit still keeps the
				// segment's start point.
				lineRenderer.SetPosition(i, position);

				// Uses constant-acceleration motion over one step: p + v·dt + ½·g·dt².
				nextPosition = position + velocity * timeDelta + 0.5f * gravity * timeDelta * timeDelta;

				Ray ray = new Ray(position, Vector3.Normalize(nextPosition - position));
				// A ray along the step's chord, limited to its length, finds a hit; the line then
				// keeps just the i+1 points placed so far.
				if (Physics.Raycast(ray, out hit, Vector3.Distance(nextPosition, position), m_CollisionLayerMask.value)) {
					lineRenderer.positionCount = i + 1;
					return;
				}

				position += velocity * timeDelta + 0.5f * gravity * timeDelta * timeDelta;
				// Velocity is advanced after position, so each step's displacement uses the
				// velocity from the start of that step.
				velocity += gravity * timeDelta;
			}
		}

		/// <summary>
		/// power * forward = velocity
		/// time = 1/velocity
		/// posY = t0 + velocity.y * time + gravity.y/2 * time²
		/// posX = t0 + velocity.x * time 
		/// </summary>
		/// <returns></returns>
		public Vector3 ComputeHitPoint() {
			Vector3 gravity = Vector3.down * m_Gravity;
			Vector3 velocity = transform.forward * m_Power;

			int numSteps = m_TrajectorySteps;
			// Uses the same step size and stepping as UpdateTrajectory, so the returned point
			// matches where the drawn line stops.
			float timeDelta = 1.0f / velocity.magnitude;
			lineRenderer.positionCount = numSteps;

			RaycastHit hit;

			Vector3 nextPosition;

			Vector3 position = transform.position;
			Vector3 currentVelocity = velocity;

			for (int i = 0; i < numSteps; ++i) {
				nextPosition = position + currentVelocity * timeDelta + 0.5f * gravity * timeDelta * timeDelta;

				Ray ray = new Ray(position, Vector3.Normalize(nextPosition - position));
				if (Physics.Raycast(ray, out hit, Vector3.Distance(nextPosition, position), m_CollisionLayerMask.value)) {
					D.GameLog("Hitting: " + hit.transform.gameObject.name);
					return hit.point;
				}

				currentVelocity += gravity * timeDelta;
				position = nextPosition;
			}
			// Vector3.zero is returned when nothing is hit within m_TrajectorySteps steps.
			return Vector3.zero;
		}

		public void SetColor(Color newColor) {
			if (lineRenderer.sharedMaterial != null) {
				Color baseColor = newColor;
				// The colour is passed with alpha forced to 0, and only when the line has a
				// material.
				baseColor.a = 0;
				MaterialPropertyChanger.Instance.SetColor(lineRenderer, "_Color", baseColor);
			}
		}

		#endregion
	}
}
