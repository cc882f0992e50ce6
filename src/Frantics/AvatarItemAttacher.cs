/*
 * Attaches an item object to a named bone of an avatar and releases it again. AttachedToAvatar
 * finds the bone, freezes the item's rigidbody and solid collider, parents the item to the bone,
 * then applies the config's offsets and scale. DetachedFromAvatar unparents the item and restores
 * its physics. While the item hangs under a parent in ignore-bone mode, Update re-pins its scale
 * every frame. Every step reads the serialized AttacherConfig, so it must be set before attaching.
 */
using LansaRex;
using UnityEngine;
using GalvoNor;
using Frantics.Avatars;

namespace Frantics
{

    public class AvatarItemAttacher : BaseGameObject
    {
        [System.Serializable]
        public class AttacherConfig
        {
            /// <summary>
            /// Looked up anywhere below the avatar's root transform; null or empty makes
            /// AttachedToAvatar stop before parenting.
            /// </summary>
            public string BoneName;
            public float ScaleModifier = 1.0F;

            /// <summary>
            /// When true, the offsets replace the item's local pose under the bone and world scale
            /// is reset; when false, the offsets are added to the local pose the item already had.
            /// </summary>
            public bool IgnoreBoneTransformValues;

            public Vector3 PositionOffset;
            public Vector3 EulerAnglesOffset;

            // Used by hats.
            public Vector3 HatOffset = PlayerAvatarView.DefaultHatOffset;
            public Vector3 HatAngles = PlayerAvatarView.DefaultHatAngles;

            public int Priority;
            // item slot.
            public AttacherItemSlot Slot;
        }

        [SerializeField]
        private AttacherConfig m_AttachConfig;

        public AttacherConfig Config
        {
            get { return m_AttachConfig; }
            set { m_AttachConfig = value; }
        }

        /// <summary>
        /// Activates the item first, so it shows even when no bone is named or found; a null Config
        /// throws on the BoneName read.
        /// </summary>
        public void AttachedToAvatar(GameObject avatar)
        {
            gameObject.SetActive(true);

            if (string.IsNullOrEmpty(m_AttachConfig.BoneName))
            {
                D.CoreWarning("No bone specified!");
                return;
            }

            Transform attachTransform = avatar.transform.FindRecursive(m_AttachConfig.BoneName);
            if (attachTransform != null)
            {
                // Kinematic and asleep so physics no longer moves the item while it rides the
                // bone.
                if (cachedRigidbody != null)
                {
                    cachedRigidbody.isKinematic = true;
                    cachedRigidbody.Sleep();
                }

                Collider collider = GetComponent<Collider>();
                // Only solid colliders are turned off; triggers stay enabled.
                if (collider != null && !collider.isTrigger)
                {
                    collider.enabled = false;
                }

                // With worldPositionStays false, the item's current local values carry over as
                // values relative to the bone, which the additive branch below builds on.
                cachedTransform.SetParent(attachTransform, false);

                if (m_AttachConfig.IgnoreBoneTransformValues)
                {
                    cachedTransform.localPosition = m_AttachConfig.PositionOffset;
                    cachedTransform.localEulerAngles = m_AttachConfig.EulerAnglesOffset;
                    cachedTransform.SetWorldScale(Vector3.one);
                }
                else
                {
                    cachedTransform.localPosition += m_AttachConfig.PositionOffset;
                    cachedTransform.localEulerAngles += m_AttachConfig.EulerAnglesOffset;
                }

                // Applied in both branches; in ignore mode, Update repeats this
                // reset-then-multiply pair every frame.
                cachedTransform.localScale *= m_AttachConfig.ScaleModifier;
            }
            else
            {
                D.CoreWarning("Cannot find bone " + m_AttachConfig.BoneName);
            }
        }

        void Update()
        {
            // Hack for things that are greedy when it comes to it's local scale values.
            // Like the booty, etc...
            if (cachedTransform.parent != null && m_AttachConfig.IgnoreBoneTransformValues)
            {
                cachedTransform.SetWorldScale(Vector3.one);
                cachedTransform.localScale *= m_AttachConfig.ScaleModifier;
            }
        }

        public void DetachedFromAvatar()
        {
            // An item without a parent is left alone, so a second call has no effect.
            if (cachedTransform.parent != null)
            {
                cachedTransform.SetParent(null);
                if (cachedRigidbody != null)
                {
                    cachedRigidbody.isKinematic = false;
                    cachedRigidbody.WakeUp();

                }

                // Enables any collider, including a trigger that attaching never disabled.
                Collider collider = GetComponent<Collider>();
                if (collider != null)
                {
                    collider.enabled = true;
                }
            }
        }
    }
}
