/*
 * Turns on gravity for a target rigidbody when a JogPlayer touches this object, by collision or
 * trigger. It then passes the call to another linked instance, so a chain of objects starts
 * falling together.
 */
using Frantics.Common;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogEnableGravityOnCollisionWithPlayer : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody m_TargetRigidBody;
        [SerializeField]
        private JogEnableGravityOnCollisionWithPlayer m_AlsoAwakenTargetRigidBody;

        void EnableGravity()
        {
            if (m_TargetRigidBody != null)
            {
                m_TargetRigidBody.useGravity = true;
            }
            if(m_AlsoAwakenTargetRigidBody != null)
            {
                m_AlsoAwakenTargetRigidBody.EnableGravity();
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            // Collisions reuse the trigger logic with the other object's collider.
            OnTriggerEnter(collision.collider);
        }

        void OnTriggerEnter(Collider other)
        {
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                EnableGravity();
            }
        }
    }
}
