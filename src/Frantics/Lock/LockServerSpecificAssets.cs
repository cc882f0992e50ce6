/*
 * Server asset references for Lock, including the pooled bomb hole prefab.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Lock
{
    public class LockServerSpecificAssets : ServerSpecificAssets
    {
        public GameObject BombHolePrefab;
        public Material RangeMaterial;
    }
}
