/*
 * Lists the assets the Chu server scene uses: sprites for the distance indicator and ground
 * warning, the ground crack and ground-death particle prefabs, and the default and quick parachute
 * prefabs.
 */
using System.Collections.Generic;
using Frantics.Core;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuServerSpecificAssets : ServerSpecificAssets
    {
        [Header("Distance Indicator")]
        public Sprite TopImage;
        public Sprite BottomImage;
        public Sprite GroundWarningImage;
        public GameObject PlayerDiedOnGroundCrack;

        [Header("Items")]
        public GameObject DefaultParachutePrefab;
        public GameObject QuickParachutePrefab;

        [Header("Collision")]
        public List<GameObject> PlayerDiedOnGroundParticles = new List<GameObject>();
    }
}
