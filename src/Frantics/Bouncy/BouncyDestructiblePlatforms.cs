/*
 * A platform that breaks after a number of player hits. Each hit from an object on the GamePlayer
 * layer plays splinters. While health is enabled, each hit also adds damage, shows the matching
 * crack stage and finally disables the platform. Disabling turns off the child colliders and
 * visuals and sets the spike collider to the opposite state. Reset restores full health and clears
 * splinters, which are parented to a container made in Awake for that purpose.
 */
using Frantics.Particles;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyDestructiblePlatforms : MonoBehaviour
    {
        [System.Serializable]
        public class DestructionStage
        {
            public Renderer StageRenderer;
            public int DamageBeforeShowing;
        }

        [SerializeField]
        private int m_Lives;
        [SerializeField]
        private Transform m_Visuals;
        [SerializeField]
        private DestructionStage[] m_DestructionStages;
        [SerializeField]
        private Transform m_ParticleSpawnPoint;
        [SerializeField]
        private Collider m_SpikeColliderToActivate;

        private int m_CurrentDamage;
        private Transform m_SplinterParticlesContainer;
        private bool m_IsHealthEnabled = true;

        private void Awake()
        {
            // Created without a parent, so the container sits at the scene root rather than under
            // the platform.
            m_SplinterParticlesContainer = new GameObject("SplinterParticlesContainer").transform;
            Reset();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                // Splinters play on every player hit, even when health is disabled.
                PlayParticles();
                if (m_IsHealthEnabled)
                {
                   
                    m_CurrentDamage ++;
                    UpdateDestructionStage();
                    // Example: with m_Lives 3, the first two hits play the crack sound, and the
                    // third plays the destroy sound and disables the platform 0.05 seconds later.
                    if (m_CurrentDamage >= m_Lives)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_WOOD_DESTROY);
                        this.StartDelayedAction(() => { SetEnabled(false); }, 0.05f);
                    }
                    else
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_WOOD_CRACKS);
                    }
                }
            }
        }

        public void Reset()
        {
            // Stops coroutines started on this component before health is restored.
            StopAllCoroutines();
            m_CurrentDamage = 0;
            m_IsHealthEnabled = true;
            UpdateDestructionStage();
            SetEnabled(true);
            m_SpikeColliderToActivate.enabled = false;
            
            // The container is missing if Reset runs before Awake, as when Unity's editor calls a
            // method named Reset on a component.
            if (!m_SplinterParticlesContainer)
            {
                return;
            }

            foreach (var child in m_SplinterParticlesContainer)
            {
                var childTransform = child as Transform;
                if (!childTransform)
                {
                    continue;
                }

                var fPS = childTransform.GetComponent<FranticsParticleSystem>();
                foreach (var particleSystem in fPS.GetComponentsInChildren<ParticleSystem>())
                {
                    // Stops emission and clears live particles on each splinter effect, so a reset
                    // platform shows none.
                    particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
        }

        private void UpdateDestructionStage()
        {
            DestructionStage stageToShow = null;
            for (int i = 0; i < m_DestructionStages.Length; i++)
            {
                var stage = m_DestructionStages[i];
                if (stage != null && stage.StageRenderer != null)
                {
                    stage.StageRenderer.gameObject.SetActive(false);
                }
                // The last stage in array order whose threshold is met wins, so stages should be
                // listed by rising threshold. Example: thresholds 0, 1 and 3 with 2 damage show
                // the threshold-1 stage.
                if (m_CurrentDamage >= stage.DamageBeforeShowing)
                {
                    stageToShow = stage;
                }
            }

            if (stageToShow != null && stageToShow.StageRenderer != null)
            {
                stageToShow.StageRenderer.gameObject.SetActive(true);
            }
        }

        public void EnableHealth(bool enableDestructiblesHealth)
        {
            // With health disabled, hits only play splinters and never damage the platform.
            m_IsHealthEnabled = enableDestructiblesHealth;
        }
        

        [ContextMenu("PlayParticles")]
        private void PlayParticles()
        {
            var particleSystem = ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_POPSICLESPLINTERS, m_ParticleSpawnPoint.position, m_ParticleSpawnPoint.up);
            // Parented under the container so Reset can find and clear it.
            particleSystem.transform.SetParent(m_SplinterParticlesContainer);
        }

        public void SetEnabled(bool enabled)
        {
            m_SpikeColliderToActivate.enabled = !enabled;
            
            // GetComponentsInChildren includes this object's own colliders, so disabling also
            // stops this trigger from receiving hits.
            var childrenColliders = GetComponentsInChildren<Collider>();
            foreach (var child in childrenColliders)
            {
                child.enabled = enabled;
            }

            if (m_Visuals)
            {
                m_Visuals.gameObject.SetActive(enabled);
            }
        }
    }
}
