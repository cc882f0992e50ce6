/*
 * Adds a fixed extra rotation, built once from EulerAngles in Initialize, to this transform's
 * local rotation. Initialize must run first, and each UpdateTransforms call applies the rotation
 * again on top of whatever local rotation is current.
 */
using UnityEngine;

namespace Frantics.Avatars
{
    public class RotationAppender : GalvoNor.BaseGameObject, ITransformCustomizable
    {
        public Vector3 EulerAngles = Vector3.zero;
        private Quaternion m_AdditionalRotation;

        public bool IsActiveAndEnabled
        {
            get { return isActiveAndEnabled; }
        }

        public int UpdateOrder
        {
            get
            {
                return 40;
            }
        }

        public void Initialize()
        {
            m_AdditionalRotation = Quaternion.Euler(EulerAngles);
        }

        public void UpdateTransforms()
        {
            cachedTransform.localRotation *= m_AdditionalRotation;
        }
    }
}
