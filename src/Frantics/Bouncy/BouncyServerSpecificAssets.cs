/*
 * Extends the server asset set with a list of ball materials.
 */
using Frantics.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyServerSpecificAssets : ServerSpecificAssets
    {
        public List<Material> BallMaterials;
    }
}
