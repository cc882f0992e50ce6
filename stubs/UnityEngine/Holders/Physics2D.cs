// Stand-in for the engine's 2D physics (UnityEngine: Rigidbody2D, Collider2D and its shapes, joints, Collision2D,
// ContactPoint2D, RaycastHit2D, Physics2D, PhysicsMaterial2D): holders that keep what is set. Each physics step
// (Simulation) a simulated Rigidbody2D integrates in the XY plane: a dynamic one takes Physics2D.gravity, drag and
// angular drag (none with freezeRotation), a kinematic one keeps its velocities; both then move by them. A body held by
// an enabled joint to a connected body is carried by it instead: it keeps its place on it (turning freely on a hinge, at
// the motor's speed when the motor is on, or fixed), moves with its velocity, and its colliders count as the connected
// body's in the step; a hinge's turning motor rolls a wheel that stands on a solid, driving the connected body along the
// ground at the wheel's rim speed as fast as the motor's torque allows. Layers set to ignore each other do not collide.
// Physics2D.Raycast answers from the enabled 2D colliders' bounds in the XY plane.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum CollisionDetectionMode2D
    {
        None = 0,
        Discrete = 0,
        Continuous = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }

        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }

        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public class Rigidbody2D : Component, ISimulatedBody
    {
        private float m_Mass = 1f;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Vector2 centerOfMass { get; set; }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 1e-4f); }
        }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void MovePosition(Vector2 position)
        {
            // The transform is set at once here. Unity moves the body to the position during the
            // next physics step, so in this stub the new position can be read straight after the
            // call.
            this.position = position;
        }

        public void MoveRotation(float angle)
        {
            // As with MovePosition, the turn is applied at once rather than in the next physics
            // step as in Unity.
            rotation = angle;
        }

        // Force: over one fixed step, divided by the mass; Impulse: at once, divided by the mass.
        private float Change(ForceMode2D mode)
        {
            return (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) / m_Mass;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            velocity += force * Change(mode);
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(transform.TransformDirection(relativeForce), mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || freezeRotation)
            {
                return;
            }
            // The change is torque times the step (or times 1 for Impulse), divided by the mass
            // and turned into degrees per second. Unity divides by the body's rotational inertia
            // instead, so the same torque turns bodies at other rates here. For example, with mass
            // 2, fixedDeltaTime 0.02 and torque 10 as Force, the change is 0.02 / 2 = 0.01, and 10
            // * 0.01 * 57.3 ≈ 5.73 degrees per second is added.
            angularVelocity += torque * Change(mode) * Mathf.Rad2Deg;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            Vector2 arm = position - this.position;
            AddTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        public void Sleep()
        {
            velocity = Vector2.zero;
            angularVelocity = 0f;
        }

        /// <summary>
        /// The body is empty in this stub, unlike Unity, where WakeUp wakes a sleeping body. This
        /// stub keeps no sleep state, and Sleep above only zeroes the velocities.
        /// </summary>
        public void WakeUp()
        {
        }

        #region Simulation

        /// <summary>The body that carries this one: the end of its chain of joints (itself without one).</summary>
        internal Rigidbody2D Carrier
        {
            get
            {
                Joint2D joint = HoldingJoint;
                return joint != null ? joint.connectedBody.Carrier : this;
            }
        }

        private Joint2D HoldingJoint
        {
            get
            {
                Joint2D joint = GetComponent<Joint2D>();
                return joint != null && joint.isActiveAndEnabled && joint.connectedBody != null && joint.connectedBody != this ? joint : null;
            }
        }

        internal void Integrate(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            Joint2D joint = HoldingJoint;
            if (joint != null)
            {
                joint.Carry(this, dt);
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity = (velocity + Physics2D.gravity * dt) / (1f + drag * dt);
                angularVelocity = freezeRotation ? 0f : angularVelocity / (1f + angularDrag * dt);
            }
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0f)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * transform.rotation;
            }
        }

        bool ISimulatedBody.Moves
        {
            get { return simulated && bodyType == RigidbodyType2D.Dynamic; }
        }

        Vector3 ISimulatedBody.Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        float ISimulatedBody.Mass
        {
            get { return m_Mass; }
        }

        Vector3 ISimulatedBody.Moved
        {
            get { return Vector3.zero; }
        }

        bool ISimulatedBody.Frozen(int axis)
        {
            return false;
        }

        #endregion
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(true); }
        }

        /// <summary>The world box around the shape (a point at the object's position for a plain Collider2D).</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }

        internal Bounds BoundsOf(Vector2[] localPoints)
        {
            if (localPoints == null || localPoints.Length == 0)
            {
                return new Bounds(transform.TransformPoint(offset), Vector3.zero);
            }
            Bounds b = new Bounds(transform.TransformPoint(localPoints[0] + offset), Vector3.zero);
            for (int i = 1; i < localPoints.Length; i++)
            {
                b.Encapsulate(transform.TransformPoint(localPoints[i] + offset));
            }
            return b;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>The same box however the circle turns.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(2f * r, 2f * r, 0f));
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        /// <summary>A copy each way, as in the engine.</summary>
        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public override Bounds bounds
        {
            get { return BoundsOf(m_Points); }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public Vector2[] points
        {
            get { return m_Paths.Count > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0]; }
            set { SetPath(0, value); }
        }

        public int pathCount
        {
            get { return m_Paths.Count; }
            set
            {
                while (m_Paths.Count < value)
                {
                    m_Paths.Add(new Vector2[0]);
                }
                if (m_Paths.Count > value)
                {
                    m_Paths.RemoveRange(value, m_Paths.Count - value);
                }
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (pathCount <= index)
            {
                pathCount = index + 1;
            }
            m_Paths[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
        }

        public override Bounds bounds
        {
            get
            {
                List<Vector2> all = new List<Vector2>();
                foreach (Vector2[] path in m_Paths)
                {
                    all.AddRange(path);
                }
                return BoundsOf(all.ToArray());
            }
        }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        /// <summary>
        /// The break limits are only stored, and nothing in Joint2D reads them, so a joint never
        /// breaks here. Unity breaks a joint whose reaction force or torque goes past these limits.
        /// </summary>
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }

        private Rigidbody2D m_CarriedBy;
        private Vector3 m_Place;
        private Quaternion m_Turn;

        /// <summary>
        /// Keeps the body where it was on the connected body when the joint first carried it, moving with it.
        /// </summary>
        internal virtual void Carry(Rigidbody2D body, float dt)
        {
            Transform to = connectedBody.transform;
            if (m_CarriedBy != connectedBody)
            {
                m_CarriedBy = connectedBody;
                m_Place = to.InverseTransformPoint(body.transform.position);
                m_Turn = Quaternion.Inverse(to.rotation) * body.transform.rotation;
            }
            body.transform.position = to.TransformPoint(m_Place);
            body.velocity = connectedBody.velocity;
        }

        /// <summary>The body's turn relative to the connected body when the joint first carried it.</summary>
        internal Quaternion Turn
        {
            get { return m_CarriedBy.transform.rotation * m_Turn; }
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        /// <summary>
        /// The anchors are only stored. Carry keeps the body at the place it first had relative to
        /// the connected body, instead of joining anchor to connectedAnchor as Unity's joints do.
        /// </summary>
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
        /// <summary>
        /// The limits are stored but never applied, so the hinge in Carry turns without bound.
        /// Unity keeps the hinge's angle between limits.min and limits.max when useLimits is on.
        /// </summary>
        public bool useLimits { get; set; }
        public JointAngleLimits2D limits { get; set; }

        /// <summary>Turns freely on the connected body; the motor, when on, turns it at its speed.</summary>
        internal override void Carry(Rigidbody2D body, float dt)
        {
            base.Carry(body, dt);
            if (useMotor)
            {
                body.angularVelocity = motor.motorSpeed;
            }
            body.transform.rotation = Quaternion.Euler(0f, 0f, body.angularVelocity * dt) * body.transform.rotation;
        }

        /// <summary>
        /// A contact of the step: a wheel whose motor turns and that stands on the other collider (pushed up out of it)
        /// drives the body carrying it along the ground, towards the rim's speed (a clockwise turn rolls to +x), by at
        /// most what the motor's torque gives in one step.
        /// </summary>
        internal static void Roll(Collision2D contact, float dt)
        {
            Rigidbody2D wheel = contact.otherCollider.attachedRigidbody;
            HingeJoint2D hinge = wheel != null ? wheel.GetComponent<HingeJoint2D>() : null;
            Vector2 normal = contact.GetContact(0).normal;
            if (hinge == null || !hinge.useMotor || !hinge.isActiveAndEnabled || hinge.connectedBody == null || normal.y <= 0.5f)
            {
                return;
            }
            Rigidbody2D carrier = wheel.Carrier;
            float radius = Mathf.Max(contact.otherCollider.bounds.extents.y, 0.01f);
            Vector2 along = new Vector2(normal.y, -normal.x);
            float rim = -hinge.motor.motorSpeed * Mathf.Deg2Rad * radius;
            float speed = Vector2.Dot(carrier.velocity, along);
            float change = Mathf.MoveTowards(speed, rim, hinge.motor.maxMotorTorque / radius / carrier.mass * dt) - speed;
            carrier.velocity += along * change;
        }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        public float frequency { get; set; }

        /// <summary>Keeps its turn on the connected body too.</summary>
        internal override void Carry(Rigidbody2D body, float dt)
        {
            base.Carry(body, dt);
            body.transform.rotation = Turn;
            body.angularVelocity = connectedBody.angularVelocity;
        }
    }

    public struct ContactPoint2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private Collider2D m_Collider;
        private Collider2D m_OtherCollider;

        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Collider = collider;
            m_OtherCollider = otherCollider;
        }

        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public Collider2D collider { get { return m_Collider; } }
        public Collider2D otherCollider { get { return m_OtherCollider; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    /// <summary>What a 2D collision callback receives; the physics step (Simulation) builds it.</summary>
    public class Collision2D
    {
        private readonly Collider2D m_Collider;
        private readonly Collider2D m_OtherCollider;
        private readonly ContactPoint2D[] m_Contacts;
        private readonly Vector2 m_RelativeVelocity;

        public Collision2D()
            : this(null, null, new ContactPoint2D[0], Vector2.zero)
        {
        }

        public Collision2D(Collider2D collider, Collider2D otherCollider, ContactPoint2D[] contacts, Vector2 relativeVelocity)
        {
            m_Collider = collider;
            m_OtherCollider = otherCollider;
            m_Contacts = contacts ?? new ContactPoint2D[0];
            m_RelativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get { return m_Collider; } }
        public Collider2D otherCollider { get { return m_OtherCollider; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
        public int contactCount { get { return m_Contacts.Length; } }
        public ContactPoint2D[] contacts { get { return (ContactPoint2D[])m_Contacts.Clone(); } }

        public ContactPoint2D GetContact(int index)
        {
            return m_Contacts[index];
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, m_Contacts.Length);
            Array.Copy(m_Contacts, contacts, n);
            return n;
        }
    }

    public struct RaycastHit2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private float m_Distance;
        private float m_Fraction;
        private Collider2D m_Collider;

        public RaycastHit2D(Vector2 point, Vector2 normal, float distance, float fraction, Collider2D collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Fraction = fraction;
            m_Collider = collider;
        }

        public Vector2 point { get { return m_Point; } set { m_Point = value; } }
        public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public float fraction { get { return m_Fraction; } set { m_Fraction = value; } }
        public Collider2D collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        private static readonly HashSet<int> s_IgnoredLayerPairs = new HashSet<int>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore)
            {
                s_IgnoredLayerPairs.Add(key);
            }
            else
            {
                s_IgnoredLayerPairs.Remove(key);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return s_IgnoredLayerPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        /// <summary>The nearest enabled 2D collider on an active object whose XY box the ray meets (one the ray starts
        /// inside counts at distance 0, as queriesStartInColliders says).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default(RaycastHit2D);
            float bestDistance = float.PositiveInfinity;
            if (direction.sqrMagnitude < 1e-12f)
            {
                return best;
            }
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.isActiveAndEnabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers))
                {
                    continue;
                }
                Bounds b = c.bounds;
                Vector3 o3 = new Vector3(origin.x, origin.y, b.center.z);
                Vector3 d3 = new Vector3(dir.x, dir.y, 0f);
                float enter;
                int axis;
                if (!Collider.RayBox(o3, d3, b, out enter, out axis))
                {
                    continue;
                }
                bool inside = enter < 0f;
                if (inside && !queriesStartInColliders)
                {
                    continue;
                }
                float at = Math.Max(enter, 0f);
                if (at > distance || at >= bestDistance)
                {
                    continue;
                }
                Vector2 normal = inside ? -dir : (axis == 0 ? new Vector2(dir.x > 0f ? -1f : 1f, 0f) : new Vector2(0f, dir.y > 0f ? -1f : 1f));
                bestDistance = at;
                float fraction = float.IsInfinity(distance) ? 0f : at / Math.Max(distance, 1e-6f);
                best = new RaycastHit2D(origin + dir * at, normal, at, fraction, c);
            }
            return best;
        }
    }
}
