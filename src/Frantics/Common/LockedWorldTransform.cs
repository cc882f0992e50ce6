/*
 * Pins chosen world-space position and rotation axes of a GameObject to the values it had when
 * Start ran. Start records the world position and Euler angles once. Every LateUpdate then reads
 * the current transform, overwrites each locked component with its recorded value and writes
 * position and rotation back, leaving unlocked components as they are. Changing a lock at runtime
 * through the properties takes effect on the next LateUpdate, but only Start ever writes the
 * recorded values.
 */
using UnityEngine;

namespace Frantics.Common
{
    /// <summary>
    /// Lock a transform to positions in world space
    /// </summary>
    public class LockedWorldTransform : MonoBehaviour
    {
        [SerializeField]
        private bool m_LockPositionX;
        [SerializeField]
        private bool m_LockPositionY;
        [SerializeField]
        private bool m_LockPositionZ;
        [SerializeField]
        private bool m_LockRotationX;
        [SerializeField]
        private bool m_LockRotationY;
        [SerializeField]
        private bool m_LockRotationZ;

        private Vector3 m_DefaultPosition = Vector3.zero;
        private Vector3 m_DefaultEulerAngles = Vector3.zero;

        public bool LockPositionX { get { return m_LockPositionX; } set { m_LockPositionX = value; } }
        public bool LockPositionY { get { return m_LockPositionY; } set { m_LockPositionY = value; } }
        public bool LockPositionZ { get { return m_LockPositionZ; } set { m_LockPositionZ = value; } }
        public bool LockRotationX { get { return m_LockRotationX; } set { m_LockRotationX = value; } }
        public bool LockRotationY { get { return m_LockRotationY; } set { m_LockRotationY = value; } }
        public bool LockRotationZ { get { return m_LockRotationZ; } set { m_LockRotationZ = value; } }

        void Start()
        {
            m_DefaultPosition = transform.position;
            m_DefaultEulerAngles = transform.rotation.eulerAngles;
        }

        /// <summary>
        /// Runs after every Update call in the frame, so moves made in Update or inherited from a
        /// moving parent are undone before rendering. Example: with only Y locked and a recorded y
        /// of 2, a position of (5, 7, 0) becomes (5, 2, 0).
        /// </summary>
        void LateUpdate()
        {
            Vector3 position = transform.position;

            if (m_LockPositionX)
            {
                position.x = m_DefaultPosition.x;
            }
            if (m_LockPositionY)
            {
                position.y = m_DefaultPosition.y;
            }
            if (m_LockPositionZ)
            {
                position.z = m_DefaultPosition.z;
            }

            transform.position = position;

            Vector3 rotation = transform.rotation.eulerAngles;

            if (m_LockRotationX)
            {
                rotation.x = m_DefaultEulerAngles.x;
            }
            if (m_LockRotationY)
            {
                rotation.y = m_DefaultEulerAngles.y;
            }
            if (m_LockRotationZ)
            {
                rotation.z = m_DefaultEulerAngles.z;
            }

            transform.rotation = Quaternion.Euler(rotation);
        }
    }
}
