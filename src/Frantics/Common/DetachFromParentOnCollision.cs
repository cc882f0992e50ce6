/*
 * Keeps a non-kinematic, gravity-free body following its original parent by a stored offset while
 * unparented. From its first collision on, it stops following and falls under gravity.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Common
{
    [RequireComponent(typeof(Rigidbody))]
    public class DetachFromParentOnCollision : BaseGameObject
    {
        Rigidbody m_RigidBody;
        Transform m_SoftParent;
        bool b_Collided;
        Vector3 m_PosOffset = Vector3.zero;
        Quaternion m_RotOffset = Quaternion.identity;

        protected override void Awake()
        {
            base.Awake();

            m_RigidBody = GetComponent<Rigidbody>();

            m_RigidBody.isKinematic = false;
            m_RigidBody.useGravity = false;

            // The parent and local offsets are recorded before unparenting, because after
            // SetParent(null) the local values become world values.
            m_SoftParent = transform.parent;
            m_PosOffset = transform.localPosition;
            m_RotOffset = transform.localRotation;
            transform.SetParent(null);
        }

        private void OnCollisionEnter(Collision colInfo)
        {
            m_RigidBody.useGravity = true;
            b_Collided = true;
        }

        private void Update()
        {
            if (b_Collided || m_SoftParent == null)
            {
                return;
            }

            transform.localRotation = m_SoftParent.rotation * m_RotOffset;
            // With no parent, local equals world, so the body sits at the parent's position plus
            // the original local offset, added in world axes.
            transform.localPosition = m_SoftParent.position + m_PosOffset;
        }

    }
}
