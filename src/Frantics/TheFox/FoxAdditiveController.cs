/*
 * Turns a set of FoxState flags into on/off switches for the fox's FoxLayerBehaviour layers.
 * SetFoxState stores the flags and finds each layer behaviour's rule config by layer name. It
 * enables a layer only when that config is enabled, the flags are not None, and every flag is one
 * the config allows. Awake re-applies the stored flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.TheFox
{
    [RequireComponent(typeof(Animator))]
    public class FoxAdditiveController : GalvoNor.BaseGameObject
    {
        [SerializeField]
        private Animator m_Animator;
        public Animator Anim
        {
            get { return this.m_Animator; }
        }

        [SerializeField]
        private AnimationClip m_ReferencePoseClip;
        public AnimationClip ReferencePoseClip
        {
            get { return this.m_ReferencePoseClip; }
        }

        private FoxState m_CurrentStates;
        public FoxState FoxStates { get { return this.m_CurrentStates; } set { this.SetFoxState(value); } }

        [SerializeField]
        private FoxAdditiveAnimsRules m_Rules;

        private FoxLayerBehaviour[] m_LayerBehaviours;
        private Dictionary<string, FoxAnimationConfig> m_LayerConfigs;

        protected override void Awake()
        {
            base.Awake();

            this.SetFoxState(this.m_CurrentStates);
        }

        public void SetFoxState(FoxState s)
        {
            if (this.m_Rules == null)
            {
                D.FoxWarning("No additive rules set in FoxAddativeController");
                // With no rules the new state is not stored, and the layers keep their current
                // setting.
                return;
            }

            if (this.m_LayerConfigs == null)
            {
                // Built once, on first use. ToDictionary throws if two configs share a LayerName.
                this.m_LayerConfigs = this.m_Rules.AnimationConfigs.ToDictionary(c => c.LayerName);
            }

            this.m_CurrentStates = s;

            // update layers
            var layers = this.m_Animator.GetBehaviours<FoxLayerBehaviour>();
            foreach (var layer in layers)
            {
                if (layer.LayerName == null)
                {
                    D.FoxWarning("Empty layer name in behaviour... it's a problem.");
                    continue;
                }
                if (!this.m_LayerConfigs.ContainsKey(layer.LayerName))
                {
                    D.FoxWarning("No config for layer " + layer.LayerName);
                    continue;
                }

                var config = this.m_LayerConfigs[layer.LayerName];
                // Subset test: flags Sitting|Talking against PossibleStates Sitting|Talking|Idle
                // AND to Sitting|Talking, which equals the flags, so the layer is on. Adding
                // HoldingGun to the flags breaks the equality. Each assignment also restarts that
                // layer's random timer.
                layer.Enabled = config.Enabled && ((this.m_CurrentStates & config.PossibleStates) == this.m_CurrentStates) && this.m_CurrentStates != FoxState.None;
            }
        }
    }
}
