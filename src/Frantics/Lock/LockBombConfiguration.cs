/*
 * Holds one named set of bomb tuning values: layer masks for explosion checks, timing, range and
 * upgrade limits, forces, pickup and kick permissions, and indicator cast settings. The class is
 * serialized inline, so LockRules can keep several of these in its BombConfigurations array. It
 * contains no logic of its own.
 */
using UnityEngine;
using GalvoNor;
using DG.Tweening;
using GalvoNor.Audio;
using Frantics.PlayerComponents;
using Frantics.Core;

namespace Frantics.Lock
{
    /// <summary>
    /// Serializable lets Unity store instances inside the LockRules asset. The field initializers
    /// only supply the starting values of a newly constructed instance, and values saved in the
    /// asset take precedence over them.
    /// </summary>
    [System.Serializable]
    public class LockBombConfiguration
    {
        /// <summary>
        /// Both layer masks are bit sets of layer indices; a mask with no bits set matches no layer
        /// at all.
        /// </summary>
        [Tooltip("If bomb is above any of these layers, it will not explode.")]
        public LayerMask PreventExplosionLayerMask;
        [Tooltip("Which layers block explosion?")]
        public LayerMask ExplosionBlockerLayerMask;
        [Tooltip("Should the bomb explode when it collides with other bombs?")]
        public bool BombExplodesOnImpactWithBomb;
        public float LandIndicatorOffsetFromGround;
        [Tooltip("If enabled, range indicators will be drawn using Unity's GL library. Otherwise they'll be drawn using Unity generated meshes.")]
        public bool DrawIndicatorsUsingGL;
        public float MegaIndicatorSphereCastY;
        public bool FreezeYPosition;
        [Tooltip("Name of the configuration, used to link bombs to a given configuration")]
        public string ConfigurationName = "Unnamed";
        [Tooltip("If true, bombs will kill players.")]
        public bool BombKillsPlayers = true;
        [Tooltip("How many seconds it will take before the bomb explodes after being deployed.")]
        public float BombLifeTime = 2f;
        [Tooltip("The amount of seconds it will take before the bomb is returned to the player after exploding.")]
        public float BombReturnDelay = 0.7f;
        [Tooltip("The default explosion range of bombs.")]
        public float BombExplosionRange = 3f;
        [Tooltip("The maximum explosion range bombs can achieve.")]
        public float BombMaxExplosionRange = 100f;
        [Tooltip("The max allowed number of upgrades this bomb can get.")]
        public int BombMaxUpgradeCount = 10;
        [Tooltip("How many times can the bomb be combined with other bombs?")]
        public int MaxCombinationCount = 3;
        [Tooltip("How much does the range increase for each combination? This is a scale of the current range.")]
        public float RangeScaleForEachCombination = 1.5f;
        [Tooltip("The physical force applied to rigidbodies when bombs explode.")]
        public float BombExplosionForce = 50000f;
        [Tooltip("How far away the player needs to be from the bomb before it's made physical after deploying it.")]
        public float BombMakePhysicalDistance = 1.1f;
        public float ExplosionHeight = 0.1f;
        [Tooltip("For how many seconds before the bomb explodes should we give warning feedback.")]
        public float WarningDuration = 5f;
        public float SphereCastRadiusDeathCheck = 0.2f;
        [Tooltip("Can the bomb be picked up and carried around by players?")]
        public bool CanBePickedUp = true;
        [Tooltip("Can the bomb be kicked by players when players walk into it?")]
        public bool CanBeKicked = true;
        public bool EnableMegaIndicators = true;
        /// <summary>
        /// The sphere-cast count, the per-frame factor, the radius and the extra distance are used
        /// only as stored. Nothing in this class validates them or derives one from another.
        /// </summary>
        public int AmountMegaSphereCasts = 20;
        public int SphereCastsEachFrameFactor = 2;
        public float SphereCastRadius = 0.1f;
        public float MegaIndicatorAdditionalDistance = 0.2f;
    }
}
