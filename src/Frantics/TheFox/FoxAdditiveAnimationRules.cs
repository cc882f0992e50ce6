/*
 * Stores, in a ScriptableObject asset, a list of animator layer names, each paired with an enable
 * flag and a FoxState bit mask edited through the BitMask attribute.
 */
using System;
using UnityEngine;

namespace Frantics.TheFox
{
    [Serializable]
    public class FoxAnimationConfig
    {
        public string LayerName;

        [BitMask(typeof(FoxState))]
        public FoxState PossibleStates;
        public bool Enabled = true;
    }

    [CreateAssetMenu(menuName = "Scriptable objects/Additive fox anims rules")]
    public class FoxAdditiveAnimsRules : ScriptableObject
    {
        [SerializeField]
        public FoxAnimationConfig[] AnimationConfigs;
    }
}
