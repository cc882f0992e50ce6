/*
 * Keeps a list of bone and target pairs and, in LateUpdate after animation, turns each bone to
 * face its target, optionally followed by an extra rotation. Callers add pairs with
 * AddLookAtTarget and remove them by bone, by target or all at once. Duplicates are not checked,
 * so a bone added twice is processed twice, in insertion order.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Avatars
{
    public class AvatarLookAtController : ExtendedMonoBehaviour
    {
        public struct LookAtTarget
        {
            public Transform BoneTransform;
            public Transform TargetTransform;
            /// <summary>
            /// Nullable, so entries added without an extra rotation skip the multiply step in
            /// LateUpdate.
            /// </summary>
            public Quaternion? AdditionalRotation;
        }

        private List<LookAtTarget> m_LookAtTargets = new List<LookAtTarget>();
        
        public void AddLookAtTarget(Transform bone, Transform target)
        {
            LookAtTarget item = new LookAtTarget();
            item.BoneTransform = bone;
            item.TargetTransform = target;
            m_LookAtTargets.Add(item);
        }

        public void AddLookAtTarget(Transform bone, Transform target, Quaternion additionalRotation)
        {
            LookAtTarget item = new LookAtTarget();
            item.BoneTransform = bone;
            item.TargetTransform = target;
            item.AdditionalRotation = additionalRotation;
            m_LookAtTargets.Add(item);
        }

        public void RemoveLookAtTargetForBone(Transform bone)
        {
            m_LookAtTargets.RemoveAll((LookAtTarget t) => { return t.BoneTransform == bone; });
        }

        public void RemoveLookAtTargetForTarget(Transform target)
        {
            m_LookAtTargets.RemoveAll((LookAtTarget t) => { return t.TargetTransform == target; });
        }

        public void RemoveAllLookAtTargets()
        {
            m_LookAtTargets.Clear();
        }

        private void LateUpdate()
        {
            for (int i = 0; i < m_LookAtTargets.Count; ++i)
            {
                if (m_LookAtTargets[i].TargetTransform)
                {
                    m_LookAtTargets[i].BoneTransform.LookAt(m_LookAtTargets[i].TargetTransform);
                }

                // Applied even when the target is missing or destroyed, so the bone still gets
                // this offset on its animated rotation. Multiplying on the right rotates in the
                // bone's local space.
                if (m_LookAtTargets[i].AdditionalRotation != null)
                {
                    m_LookAtTargets[i].BoneTransform.rotation = m_LookAtTargets[i].BoneTransform.rotation * m_LookAtTargets[i].AdditionalRotation.Value;
                }
            }
        }
    }
}
