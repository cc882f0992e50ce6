/*
 * Maps each skeleton bone identifier to its transform name in the avatar rig and finds that
 * transform under a character root. GetBoneInCharacter looks the name up in a static table and
 * passes it to FindRecursive on the root. GetBoneName returns the name alone.
 */
using System.Collections.Generic;
using System;
using LansaRex;
using UnityEngine;

namespace Frantics.Avatars {
    public class AvatarSkeletonInfo {
        public enum SkeletonBones {
            ROOT,
            PELVIS,
            SPINE00,
            SPINE01,
            HEAD,
            EYE_L,
            EYE_R,
            LEG_L,
            LEG_R,
            FOOT_L,
            FOOT_R,
            SHOULDER_L,
            SHOULDER_R,
            ARM_UPPER_L,
            ARM_UPPER_R,
            ARM_LOWER_L,
            ARM_LOWER_R,
            HAND_L,
            HAND_R,
            HAND_TOP_L,
            HAND_TOP_R
        }

        /// <summary>
        /// Serializable so the struct can appear in inspector data, though this static table is not
        /// serialized by Unity.
        /// </summary>
        [Serializable]
        public struct BoneMapping {
            public SkeletonBones Bone;
            public string Name;
        }

        /// <summary>
        /// A linear table searched with List.Find on every lookup. Each enum member has exactly one
        /// row, so a new bone needs both an enum value and a row here.
        /// </summary>
        static List<BoneMapping> BoneMappings = new List<BoneMapping>() {
            new BoneMapping() { Bone = SkeletonBones.ROOT, Name = "ROOT_A_DEFAULT" },
            new BoneMapping() { Bone = SkeletonBones.PELVIS, Name = "b_pelvis" },
            new BoneMapping() { Bone = SkeletonBones.SPINE00, Name = "b_spine_00" },
            new BoneMapping() { Bone = SkeletonBones.SPINE01, Name = "b_spine_01" },
            new BoneMapping() { Bone = SkeletonBones.HEAD, Name = "b_head" },
            new BoneMapping() { Bone = SkeletonBones.EYE_L, Name = "ac_eye_root_l" },
            new BoneMapping() { Bone = SkeletonBones.EYE_R, Name = "ac_eye_root_r" },
            new BoneMapping() { Bone = SkeletonBones.LEG_L, Name = "b_leg_l" },
            new BoneMapping() { Bone = SkeletonBones.LEG_R, Name = "b_leg_r" },
            new BoneMapping() { Bone = SkeletonBones.FOOT_L, Name = "b_foot_l" },
            new BoneMapping() { Bone = SkeletonBones.FOOT_R, Name = "b_foot_r" },
            new BoneMapping() { Bone = SkeletonBones.SHOULDER_L, Name = "b_arm_shoulder_l" },
            new BoneMapping() { Bone = SkeletonBones.SHOULDER_R, Name = "b_arm_shoulder_r" },
            new BoneMapping() { Bone = SkeletonBones.ARM_UPPER_L, Name = "b_arm_upper_l" },
            new BoneMapping() { Bone = SkeletonBones.ARM_UPPER_R, Name = "b_arm_upper_r" },
            new BoneMapping() { Bone = SkeletonBones.ARM_LOWER_L, Name = "b_arm_lower_l" },
            new BoneMapping() { Bone = SkeletonBones.ARM_LOWER_R, Name = "b_arm_lower_r" },
            new BoneMapping() { Bone = SkeletonBones.HAND_L, Name = "b_hand_l" },
            new BoneMapping() { Bone = SkeletonBones.HAND_R, Name = "b_hand_r" },
            new BoneMapping() { Bone = SkeletonBones.HAND_TOP_L, Name = "b_hand_top_l" },
            new BoneMapping() { Bone = SkeletonBones.HAND_TOP_R, Name = "b_hand_top_r" }
        };

        public static Transform GetBoneInCharacter(Transform characterRoot, SkeletonBones bone) {
            // Find returns default(BoneMapping) when nothing matches, with a null Name and Bone
            // ROOT. With every member listed, that only happens for enum values cast from
            // out-of-range integers.
            BoneMapping mapping = BoneMappings.Find( ( b ) => { return b.Bone == bone;  } );

            return characterRoot.FindRecursive( mapping.Name );
        }

        public static string GetBoneName(SkeletonBones bone ) {
            // For example, HAND_L gives "b_hand_l", the name AvatarHandOrganizer searches for.
            return BoneMappings.Find( ( b ) => { return b.Bone == bone;  } ).Name;
        }
    }
}
