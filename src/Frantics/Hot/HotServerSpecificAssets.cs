/*
 * Maps a ground element type to its render material and its 2D physics material, taking the first
 * ElementMaterials entry whose Element matches.
 */
using GalvoNor;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Frantics.Core;

namespace Frantics.Hot{
    public class HotServerSpecificAssets : ServerSpecificAssets
    {
        [Header("Materials")]
        public List<HotTrackGround.GroundMaterial> ElementMaterials;

        public Material GetGroundMaterial(HotTrackGround.ElementType element) {
            return ElementMaterials.Where(x => x.Element == element).FirstOrDefault().Mat;
        }
        /// <summary>
        /// Uses the same first-match lookup as GetGroundMaterial, so both materials for an element
        /// come from one entry.
        /// </summary>
        public PhysicsMaterial2D GetGroundPhysMaterial(HotTrackGround.ElementType element) {
            return ElementMaterials.Where(x => x.Element == element).FirstOrDefault().PhysMat;
        }
    }
}
