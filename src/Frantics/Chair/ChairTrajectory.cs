/*
 * Draws the predicted flight path of a jump as a line and finds where that path first hits
 * something. Power drives both parts. Update draws the line only while Power is above 0,
 * simulating from the offset position with a fixed step. ComputeHitPoint runs its own simulation
 * from the unshifted position and returns the first collision point.
 */
using GalvoNor;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Chair
{
    public class ChairTrajectory : BaseGameObject
    {
        [SerializeField]
        LineRenderer lineRenderer;

        /// <summary>
        /// Forward launch speed; a value of 0 or below hides the line.
        /// </summary>
        float m_Power = 0;

        [SerializeField]
        LayerMask m_CollisionLayerMask;

        [SerializeField]
        Vector3 m_Offset;

        [SerializeField]
        int m_TrajectorySteps = 20;

        [SerializeField]
        float m_Gravity = 9.81f;

        public float Power
        {
            get
            {
                return m_Power;
            }
            set
            {
                m_Power = value;
            }
        }
        protected override void Start()
        {
            base.Start();
            // Positions are given in world coordinates, so the drawn line does not follow this
            // object until the next update.
            lineRenderer.useWorldSpace = true;
        }

        void Update()
        {
            if (m_Power > 0)
            {
                lineRenderer.enabled = true;
                UpdateTrajectory(
                    transform.position + m_Offset,
                    transform.forward * m_Power,
                    Vector3.down * m_Gravity
                    );
            }
            else
            {
                lineRenderer.enabled = false;
            }
        }

        void UpdateTrajectory(Vector3 initialPosition, Vector3 initialVelocity, Vector3 gravity)
        {
            int steps = m_TrajectorySteps;
            // Fixed 1/30 s step, so the default 20 steps cover about 0.67 s of flight.
            float timeStep = 1.0f / 30;
            lineRenderer.positionCount = steps;

            Vector3 position = initialPosition;
            Vector3 velocity = initialVelocity;

            for (int i = 0; i < steps; i++)
            {
                lineRenderer.SetPosition(i, position);

                // Update physics for the next step
                Vector3 nextPosition = position + velocity * timeStep + 0.5f * gravity * timeStep * timeStep;

                // Raycast to check for collisions
                RaycastHit hit;
                // A ray from the current point toward the next, limited to the step length, tests
                // that segment against the collision mask.
                var ray = new Ray(position, (nextPosition - position).normalized);
                if (Physics.Raycast(ray, out hit, Vector3.Distance(nextPosition, position), m_CollisionLayerMask.value))
                {
                    // Adjust velocity for bouncing (reflect the velocity)
                    velocity = Vector3.Reflect(velocity, hit.normal);

                    // Project position forward after bounce
                    position = hit.point;
                }

                // Regular update without collision
                position += velocity * timeStep + 0.5f * gravity * timeStep * timeStep;

                // Apply gravity (projectile also feels downward acceleration)
                velocity += gravity * timeStep;
            }
        }

        public Vector3 ComputeHitPoint()
        {
            Vector3 gravity = Vector3.down * m_Gravity;
            Vector3 initialVelocity = transform.forward * m_Power;
            int steps = m_TrajectorySteps;
            // The step is the reciprocal of the launch speed, so higher power gives shorter steps:
            // with Power 5 each step is 0.2 s, and 20 steps cover 4 s.
            float timeStep = 1.0f / initialVelocity.magnitude;
            lineRenderer.positionCount = steps;

            // Starts from transform.position without m_Offset, unlike the drawn line.
            Vector3 position = transform.position;
            Vector3 velocity = initialVelocity;

            for (int i = 0; i < steps; i++)
            {
                // Update physics for the next step
                Vector3 nextPosition = position + velocity * timeStep + 0.5f * gravity * timeStep * timeStep;

                var ray = new Ray(position, (nextPosition - position).normalized);
                // Raycast to check for collisions
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, Vector3.Distance(nextPosition, position), m_CollisionLayerMask.value))
                {
                    D.GameLog("Hitting: " + hit.transform.gameObject.name, null);
                    // Stops at the first hit; unlike UpdateTrajectory, this simulation has no
                    // bounce.
                    return hit.point;
                }

                // Apply gravity (projectile also feels downward acceleration)
                velocity += gravity * timeStep;

                // Move on to the next position
                position = nextPosition;
            }

            // Vector3.zero is returned when no step hits anything on the mask.
            return Vector3.zero;
        }

        public void SetColor(Color newColor)
        {
            // Acts only when a material is assigned, and passes the colour to the "_Color"
            // property with its alpha set to 0.
            if (lineRenderer.sharedMaterial != null)
            {
                var alpha = newColor;
                alpha.a = 0;
                MaterialPropertyChanger.Instance.SetColor(lineRenderer, "_Color", alpha);
            }
        }
    }
}
