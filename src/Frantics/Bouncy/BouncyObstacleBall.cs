/*
 * Records the rigidbody's velocity every frame for other code to read. It destroys the ball after
 * a delay when it enters a trigger tagged HurtOrKillPlayer.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    [RequireComponent(typeof(Rigidbody))]
    public class BouncyObstacleBall : MonoBehaviour
    {
        [SerializeField] private float m_DestroyDelayPlayer = 0.2f;
        /// <summary>
        /// Defaults to 0, which destroys the ball at the end of the current frame.
        /// </summary>
        [SerializeField] private float m_DestroyDelayTrap;

        private Rigidbody m_Body;
        private Vector3 m_LastVelocty;

        public Vector3 LastVelocity
        {
            get
            {
                return m_LastVelocty;
            }
        }

        private void Awake()
        {
            m_Body = GetComponent<Rigidbody>();
        }

        private void LateUpdate()
        {
            // Recorded in LateUpdate, so code reading LastVelocity during the next physics step
            // gets the value from the previous frame.
            m_LastVelocty = m_Body.velocity;
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("HurtOrKillPlayer"))
            {
                Destroy(gameObject, m_DestroyDelayTrap);
            }
        }
    }
}
