/*
 * Pins the avatar's left and right hand bones to optional target transforms. Awake finds the hand
 * bones under this transform through AvatarSkeletonInfo, and SetHandTargets stores the targets.
 * LateUpdate runs after animation and copies each non-null target's position onto its hand, so a
 * null target leaves that hand to the animation.
 */
using UnityEngine;

namespace Frantics.Avatars {
    public class AvatarHandOrganizer :  MonoBehaviour {
        Transform m_HandLeft = null;
        Transform m_HandRight = null;

        Transform m_HandLeftTarget = null;
        Transform m_HandRightTarget = null;

        private void Awake() {
            m_HandLeft = AvatarSkeletonInfo.GetBoneInCharacter( transform, AvatarSkeletonInfo.SkeletonBones.HAND_L );
            m_HandRight = AvatarSkeletonInfo.GetBoneInCharacter( transform, AvatarSkeletonInfo.SkeletonBones.HAND_R );
        }

        private void LateUpdate() {
            if (m_HandLeftTarget) m_HandLeft.transform.position = m_HandLeftTarget.transform.position;
            if (m_HandRightTarget) m_HandRight.transform.position = m_HandRightTarget.transform.position;
        }
        public void SetHandTargets(Transform leftTarget, Transform rightTarget) {
            m_HandLeftTarget = leftTarget;
            m_HandRightTarget = rightTarget;
        }
    }
}
