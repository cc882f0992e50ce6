// Stand-in for the engine's Rigidbody (UnityEngine). Forces change the velocity as the force mode says (Force/Acceleration
// over one fixed step, Impulse/VelocityChange at once; the mass divides Force and Impulse); as in the engine, the linear
// ones are kept until the next physics step adds them, so setting the velocity meanwhile does not cancel them;
// position and rotation are the transform's. Each physics step (Simulation) a body that is not kinematic integrates:
// gravity if useGravity, drag and angular drag, the constraints, then it moves by its velocity and turns by its angular
// velocity; MovePosition/MoveRotation take effect at that step (a kinematic body moves only so). A joint on the body's object
// with no connected body holds it to the world: it stays where it is and is not pushed, as a kinematic body.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    public class Rigidbody : Component, ISimulatedBody
    {
        private Vector3 m_Velocity;
        // The velocity change of the forces added since the last physics step.
        private Vector3 m_PendingVelocity;
        private Vector3 m_AngularVelocity;
        private float m_Mass = 1f;
        private bool m_Sleeping;
        private Vector3 m_MoveTo;
        private bool m_HasMoveTo;
        private Quaternion m_TurnTo;
        private bool m_HasTurnTo;
        private Vector3 m_Moved;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = Vector3.ClampMagnitude(value, maxAngularVelocity); }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 1e-7f); }
        }

        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
            }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            m_MoveTo = position;
            m_HasMoveTo = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            m_TurnTo = rot;
            m_HasTurnTo = true;
        }

        public void Sleep()
        {
            m_Sleeping = true;
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }

        #region Forces

        // The change of velocity one call gives (the body's inertia is taken as its mass for torques).
        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    return amount * (Time.fixedDeltaTime / m_Mass);
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount / m_Mass;
                default:
                    return amount;
            }
        }

        private static Vector3 Mask(Vector3 change, RigidbodyConstraints c, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz)
        {
            return new Vector3((c & fx) != 0 ? 0f : change.x, (c & fy) != 0 ? 0f : change.y, (c & fz) != 0 ? 0f : change.z);
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            m_Sleeping = false;
            m_PendingVelocity += Mask(VelocityChange(force, mode), constraints,
                RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            m_Sleeping = false;
            angularVelocity = m_AngularVelocity + Mask(VelocityChange(torque, mode), constraints,
                RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>As the engine: the force falls off linearly with the distance from the explosion to the body
        /// (none beyond the radius; a radius of 0 gives the full force), pointing from the explosion (lowered by
        /// upwardsModifier) to the body.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            Vector3 closest = center;
            Collider collider = GetComponentInChildren<Collider>();
            if (collider != null && collider.enabled)
            {
                closest = collider.ClosestPoint(explosionPosition);
            }
            float distance = Vector3.Distance(closest, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 direction = (center - origin).normalized;
            AddForce(direction * (explosionForce * scale), mode);
        }

        #endregion

        #region Simulation

        /// <summary>One physics step: the pose MovePosition/MoveRotation asked for; then, unless kinematic, gravity, drag,
        /// the constraints and the move by the velocities.</summary>
        internal void Integrate(float dt)
        {
            Vector3 start = transform.position;
            if (m_HasMoveTo)
            {
                transform.position = m_MoveTo;
            }
            if (m_HasTurnTo)
            {
                transform.rotation = m_TurnTo;
            }
            m_HasMoveTo = m_HasTurnTo = false;
            if (!isKinematic && !HeldToWorld)
            {
                Vector3 velocity = m_Velocity + m_PendingVelocity + (useGravity ? Physics.gravity * dt : Vector3.zero);
                m_Velocity = Mask(velocity / (1f + drag * dt), constraints,
                    RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
                angularVelocity = Mask(m_AngularVelocity / (1f + angularDrag * dt), constraints,
                    RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
                transform.position += m_Velocity * dt;
                if (m_AngularVelocity != Vector3.zero)
                {
                    transform.rotation = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity.normalized) * transform.rotation;
                }
            }
            m_PendingVelocity = Vector3.zero;
            m_Moved = transform.position - start;
        }

        /// <summary>A joint with no connected body holds the body to the world.</summary>
        private bool HeldToWorld
        {
            get
            {
                Joint joint = GetComponent<Joint>();
                return joint != null && joint.connectedBody == null;
            }
        }

        bool ISimulatedBody.Moves
        {
            get { return !isKinematic && !HeldToWorld; }
        }

        Vector3 ISimulatedBody.Velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        float ISimulatedBody.Mass
        {
            get { return m_Mass; }
        }

        Vector3 ISimulatedBody.Moved
        {
            get { return m_Moved; }
        }

        bool ISimulatedBody.Frozen(int axis)
        {
            return (constraints & (RigidbodyConstraints)((int)RigidbodyConstraints.FreezePositionX << axis)) != 0;
        }

        #endregion
    }
}
