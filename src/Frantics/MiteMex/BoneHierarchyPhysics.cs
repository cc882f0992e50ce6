using UnityEngine;
using GalvoNor;

namespace Frantics.MiteMex
{
    /// <summary>
    /// Pushes this body opposite to the parent's movement each frame, so it lags behind when the
    /// parent moves. On the first frame the last position is the parent's current position, so no
    /// force is given.
    /// </summary>
    public class BoneHierarchyPhysics : BaseGameObject
    {
        Transform m_Parent;
        [SerializeField]
        float m_ForceMultiplier = 100;
        Vector3 m_ParentPosLastFrame = Vector3.zero;
        bool m_HasParentPosLastFrame = false;

        protected override void Awake()
        {
            base.Awake();
            m_Parent = cachedTransform.parent;
        }

        private void Update()
        {
            if (!m_HasParentPosLastFrame)
            {
                m_ParentPosLastFrame = m_Parent.position;
                m_HasParentPosLastFrame = true;
            }
            // E.g. the parent moves +0.1 on x and the multiplier is 100: the force is -10 on x.
            cachedRigidbody.AddForce((m_ParentPosLastFrame - m_Parent.position) * m_ForceMultiplier);
            m_ParentPosLastFrame = m_Parent.position;
        }
    }
}
