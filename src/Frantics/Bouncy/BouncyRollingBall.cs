/*
 * Physics-driven ball pushed along the X axis every physics step, either by torque about Z or by
 * direct force. It turns around when it hits a Wall-tagged collider. Two rolling balls tagged
 * HurtOrKillPlayer that collide destroy each other, and LandedInHole stops the ball and marks it
 * as no longer rolling.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyRollingBall : MonoBehaviour
    {
        [SerializeField]
        private float m_RollSpeed;

        private Vector3 m_RollDir;

        private Rigidbody m_Body;

        [SerializeField]
        private bool m_UseTorque = true;
        private bool m_IsRolling = true;

        public bool IsRolling
        {
            get
            {
                return m_IsRolling;
            }
        }

        private void Awake()
        {
            m_Body = GetComponent<Rigidbody>();
            m_RollDir = Vector3.right;
        }

        private void FixedUpdate()
        {
            if (!m_Body)
            {
                return;
            }

            if (m_UseTorque)
            {
                // The torque sign follows m_RollDir.x, so flipping the direction flips the spin.
                m_Body.AddTorque(0, 0, -m_RollDir.x * m_RollSpeed);
            }
            else
            {
                m_Body.AddForce(m_RollDir * m_RollSpeed);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            Collider other = collision.collider;

            Vector3 distance = other.transform.position - transform.position;

            if (other.CompareTag("Wall"))
            {
                m_Body.velocity = Vector3.zero;
                // A wall to the right of the ball's center sends it left, otherwise right.
                // Velocity is zeroed first, so the turn starts from rest.
                if (distance.x > 0)
                    m_RollDir = Vector3.left;
                else
                    m_RollDir = Vector3.right;
            }

            if (other.CompareTag("HurtOrKillPlayer") &&
            other.GetComponent<BouncyRollingBall>().m_IsRolling &&
            m_IsRolling)
            {
                Destroy(gameObject);
                Destroy(other.gameObject);
            }
        }

        public void LandedInHole()
        {
            m_IsRolling = false;
            if(m_Body) {
                m_Body.velocity = Vector3.zero;
            }
        }
    }
}
