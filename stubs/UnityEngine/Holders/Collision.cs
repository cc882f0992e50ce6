// Stand-in for the engine's collision data (UnityEngine: Collision, ContactPoint, RaycastHit): plain records. The engine
// fills them; here the physics step (Simulation) and Physics' queries build them through their constructors.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private Collider m_ThisCollider;
        private Collider m_OtherCollider;
        private float m_Separation;

        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation = 0f)
        {
            m_Point = point;
            m_Normal = normal;
            m_ThisCollider = thisCollider;
            m_OtherCollider = otherCollider;
            m_Separation = separation;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_ThisCollider; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
        public float separation { get { return m_Separation; } }
    }

    /// <summary>What a collision callback receives: the other object, its collider and body, the contacts.</summary>
    public class Collision
    {
        private readonly Collider m_Collider;
        private readonly ContactPoint[] m_Contacts;
        private readonly Vector3 m_RelativeVelocity;
        private readonly Vector3 m_Impulse;

        public Collision()
            : this(null, new ContactPoint[0], Vector3.zero, Vector3.zero)
        {
        }

        public Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity, Vector3 impulse)
        {
            m_Collider = other;
            m_Contacts = contacts ?? new ContactPoint[0];
            m_RelativeVelocity = relativeVelocity;
            m_Impulse = impulse;
        }

        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// Unity returns the attached Rigidbody's object and transform when the hit collider has
        /// one, so for a collider on a child of the body it differs from this stub, which always
        /// returns the collider's own object and transform (this line and the next).
        /// </summary>
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Vector3 impulse { get { return m_Impulse; } }
        public int contactCount { get { return m_Contacts.Length; } }

        /// <summary>A new array on each call, as in the engine.</summary>
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }

        public ContactPoint GetContact(int index)
        {
            return m_Contacts[index];
        }

        public int GetContacts(ContactPoint[] contacts)
        {
            int n = System.Math.Min(contacts.Length, m_Contacts.Length);
            System.Array.Copy(m_Contacts, contacts, n);
            return n;
        }

        public int GetContacts(List<ContactPoint> contacts)
        {
            contacts.Clear();
            contacts.AddRange(m_Contacts);
            return m_Contacts.Length;
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        public RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Collider = collider;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        /// <summary>No mesh triangles are traced: -1, as the engine answers for non-mesh colliders.</summary>
        public int triangleIndex { get { return -1; } }
    }
}
