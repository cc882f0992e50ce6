using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;

namespace Frantics.Avatars
{
    /// <summary>
    /// Gives a spawned avatar its body variation. The options are applied as scale multipliers on
    /// the skeleton bones (through a ScaleTweaker on each bone), and an
    /// AvatarCustomizerUpdateOrganizer re-applies them every LateUpdate over the animated pose.
    /// Options later in the array win for the same bone, so the animal-specific limits override
    /// the general ones.
    /// </summary>
    public class AvatarCustomizerMK2 : BaseGameObject
    {
        #region Private members
        private GameObject m_AvatarPrefab;
        private GameObject m_AvatarObject;
        private AvatarCustomizeOptions[] m_CurrentOptions;
        private AvatarCustomizerUpdateOrganizer m_UpdateOrganizer;
        #endregion

        #region Properties
        /// <summary>
        /// The options in use: saved with the player data so the next spawn of this player looks
        /// the same.
        /// </summary>
        public AvatarCustomizeOptions[] CurrentOptions
        {
            get { return m_CurrentOptions; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// With createNew the options are limit assets: a rolled copy of each becomes the current
        /// options, and the assets stay untouched. Without it the options are a player's saved
        /// values and are applied as they are.
        /// </summary>
        public void Customize(GameObject avatarPrefab, GameObject avatarObj, AvatarCustomizeOptions[] options, bool createNew)
        {
            m_AvatarPrefab = avatarPrefab;
            m_AvatarObject = avatarObj;

            if (createNew)
            {
                m_CurrentOptions = options.Select(o => o.CreateRandomized()).ToArray();
            }
            else
            {
                m_CurrentOptions = options;
            }

            ApplyOptions();

            D.CoreLog("Customized avatar " + m_AvatarObject.name + " (prefab " + m_AvatarPrefab.name + ") with "
                + string.Join(", ", m_CurrentOptions.Select(o => o.name).ToArray())
                + (createNew ? " (new)" : " (saved)"));
        }

        /// <summary>
        /// Rolls new values inside the same limits and applies them. The new values are new
        /// objects, so a saved set shared with other views of the player is not changed; the
        /// caller stores CurrentOptions. Fails when Customize has not given any options yet.
        /// </summary>
        public bool Randomize()
        {
            if (m_CurrentOptions == null || m_CurrentOptions.Length == 0)
            {
                return false;
            }

            m_CurrentOptions = m_CurrentOptions.Select(o => o.CreateRandomized()).ToArray();
            ApplyOptions();
            return true;
        }
        #endregion

        #region Private methods
        private void ApplyOptions()
        {
            var scales = new Dictionary<AvatarSkeletonInfo.SkeletonBones, float>();
            foreach (var option in m_CurrentOptions)
            {
                foreach (var boneScale in option.BoneScales)
                {
                    scales[boneScale.Bone] = boneScale.Scale;
                }
            }

            Transform root = m_AvatarObject.transform;
            bool addedTweaker = false;

            foreach (var pair in scales)
            {
                Transform bone = AvatarSkeletonInfo.GetBoneInCharacter(root, pair.Key);

                // A rig without this bone simply keeps its shape there.
                if (bone == null)
                {
                    continue;
                }

                ScaleTweaker tweaker = bone.GetComponent<ScaleTweaker>();
                if (tweaker == null)
                {
                    tweaker = bone.gameObject.AddComponent<ScaleTweaker>();
                    addedTweaker = true;
                }

                tweaker.LocalScaleMultiplier = pair.Value;
            }

            if (m_UpdateOrganizer == null)
            {
                m_UpdateOrganizer = m_AvatarObject.GetComponent<AvatarCustomizerUpdateOrganizer>();

                if (m_UpdateOrganizer == null)
                {
                    // Its Awake gathers and initializes every customizable part, the new tweakers
                    // included.
                    m_UpdateOrganizer = m_AvatarObject.AddComponent<AvatarCustomizerUpdateOrganizer>();
                    return;
                }
            }

            // An organizer that already ran does not know the tweakers added just now.
            if (addedTweaker)
            {
                m_UpdateOrganizer.Initialize();
            }
        }
        #endregion
    }
}
