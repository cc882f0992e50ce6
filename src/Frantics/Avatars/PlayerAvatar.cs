/*
 * Spawns a player's visual model from a prefab list and strips its physics so it only displays.
 * SetAvatar places the instance under the visual parent, gives it the animator controller and
 * keeps it as AvatarView.
 */
using UnityEngine;

namespace Frantics.Avatars
{
    public class PlayerAvatar : MonoBehaviour
    {
        #region Variables
        [SerializeField]
        private AvatarPrefabList m_AvatarPrefabList;

        private PlayerAvatarView m_AvatarView;
        [SerializeField]
        private RuntimeAnimatorController m_AnimationController;

        [SerializeField]
        private Transform m_VisualParent;
        #endregion

        #region Properties
        public PlayerAvatarView AvatarView
        {
            get { return m_AvatarView; }
        }
        #endregion

        #region Methods
        public void SetAvatar(int avatarID)
        {
            // Each call adds a new instance; an earlier one stays under the visual parent.
            m_AvatarView = Instantiate(m_AvatarPrefabList.GetAvatarPrefab(avatarID), m_VisualParent.transform, false);
            m_AvatarView.transform.localPosition = Vector3.zero;
            m_AvatarView.SetAnimationController(m_AnimationController);

            // Only the root's rigidbody and the first collider found on the root or its children
            // are destroyed.
            Rigidbody rigidbodyComponent = m_AvatarView.gameObject.GetComponent<Rigidbody>();
            if (rigidbodyComponent != null)
            {
                Destroy(rigidbodyComponent);
            }

            Collider colliderComponent = m_AvatarView.gameObject.GetComponentInChildren<Collider>();
            if (colliderComponent != null)
            {
                Destroy(colliderComponent);
            }
        }

        #endregion
    }
}
