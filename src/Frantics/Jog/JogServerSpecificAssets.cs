/*
 * Server-only Jog assets: the top and bottom sprites for the distance indicator and the
 * bottle-rocket prefab used for sabotage.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogServerSpecificAssets : ServerSpecificAssets
    {
        [Header("Distance Indicator")]
        public Sprite TopImage;
        public Sprite BottomImage;

        [Header("Sabotage")]
        public JogBottleRocket BottleRocketPrefab;
    }

}
