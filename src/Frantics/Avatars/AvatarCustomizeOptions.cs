using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Avatars
{
    /// <summary>
    /// Body customization of an avatar: per skeleton bone, the range its scale may take and the
    /// scale chosen in that range. An asset holds the limits ("GeneralLimits" for every animal,
    /// "&lt;prefab name&gt;Limits" for one animal); a player's own options are copies of those assets
    /// that keep the same name and limits and carry the rolled values (PlayerData.CustomizationValues).
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable objects/Avatar customize options")]
    public class AvatarCustomizeOptions : ScriptableObject
    {
        #region Nested types
        [Serializable]
        public class BoneScaleOption
        {
            public AvatarSkeletonInfo.SkeletonBones Bone;
            public float MinScale = 1f;
            public float MaxScale = 1f;

            /// <summary>
            /// The chosen scale multiplier, inside [MinScale, MaxScale] once rolled.
            /// </summary>
            public float Scale = 1f;
        }
        #endregion

        #region Private members
        [SerializeField]
        private List<BoneScaleOption> m_BoneScales = new List<BoneScaleOption>();
        #endregion

        #region Properties
        public List<BoneScaleOption> BoneScales
        {
            get { return m_BoneScales; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns a new options object with this object's name and limits and freshly rolled
        /// values; this object (usually a limits asset) is left unchanged.
        /// </summary>
        public AvatarCustomizeOptions CreateRandomized()
        {
            var options = CreateInstance<AvatarCustomizeOptions>();
            options.name = name;

            for (int i = 0; i < m_BoneScales.Count; i++)
            {
                var limits = m_BoneScales[i];
                options.m_BoneScales.Add(new BoneScaleOption
                {
                    Bone = limits.Bone,
                    MinScale = limits.MinScale,
                    MaxScale = limits.MaxScale,
                    Scale = limits.Scale
                });
            }

            options.Randomize();
            return options;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Rolls every bone's scale again inside its own limits.
        /// </summary>
        private void Randomize()
        {
            for (int i = 0; i < m_BoneScales.Count; i++)
            {
                var option = m_BoneScales[i];
                option.Scale = UnityEngine.Random.Range(option.MinScale, option.MaxScale);
            }
        }
        #endregion
    }
}
