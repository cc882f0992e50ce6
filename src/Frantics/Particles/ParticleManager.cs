using System.Linq;
using GalvoNor;
using UnityEngine;

namespace Frantics.Particles
{
    /// <summary>
    /// Scene manager for visual effects. It answers the PlayParticleSystem event (raised by
    /// ParticleHelper) by creating the effect named in the config from ParticleManagerData and
    /// storing it on the event before Raise returns, and the StopParticleSystem event by stopping
    /// the given effect. Without a manager in the scene nobody answers and callers get null.
    /// </summary>
    public class ParticleManager : BaseGameObject
    {
        #region Nested types
        public class PlayConfig
        {
            public string Name;
            public Vector3 Position;

            /// <summary>
            /// The effect's up axis is turned onto this direction.
            /// </summary>
            public Vector3 NormalVector = Vector3.up;

            /// <summary>
            /// Multiplies the prefab's own scale per axis.
            /// </summary>
            public Vector3 Scale = Vector3.one;

            /// <summary>
            /// Seconds until the effect stops; zero or less lets it end by itself.
            /// </summary>
            public float Duration = -1f;
            public bool KeepRunning;

            /// <summary>
            /// When set, the effect becomes its child and Position is local to it.
            /// </summary>
            public Transform FollowTransform;

            /// <summary>
            /// A followed effect keeps its world orientation instead of turning with the target.
            /// </summary>
            public bool IgnoreFollowRotation;
        }
        #endregion

        #region Private members
        [SerializeField]
        private ParticleManagerData m_ParticleManagerData;
        #endregion

        #region Unity methods
        protected override void OnEnable()
        {
            base.OnEnable();

            KNEvents.Instance.AddListener<PlayParticleSystem>(OnPlayParticleSystem);
            KNEvents.Instance.AddListener<StopParticleSystem>(OnStopParticleSystem);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            KNEvents.Instance.RemoveListener<PlayParticleSystem>(OnPlayParticleSystem);
            KNEvents.Instance.RemoveListener<StopParticleSystem>(OnStopParticleSystem);
        }
        #endregion

        #region Event handlers
        private void OnPlayParticleSystem(PlayParticleSystem e)
        {
            PlayConfig config = e.Config;

            // A NONE or unmapped effect arrives without a name and plays nothing.
            if (string.IsNullOrEmpty(config.Name))
            {
                return;
            }

            FranticsParticleSystemData data = m_ParticleManagerData.ParticleSystems.FirstOrDefault(p => p.Name == config.Name);
            if (data == null || data.ParticleSystemPrefab == null)
            {
                D.CoreWarning("No particle system named " + config.Name);
                return;
            }

            Quaternion orientation = config.NormalVector == Vector3.zero
                ? Quaternion.identity
                : Quaternion.FromToRotation(Vector3.up, config.NormalVector);

            FranticsParticleSystem instance;
            if (config.FollowTransform != null)
            {
                instance = Instantiate(data.ParticleSystemPrefab, config.FollowTransform, false);
                instance.cachedTransform.localPosition = config.Position;

                if (config.IgnoreFollowRotation)
                {
                    instance.cachedTransform.rotation = orientation;
                }
                else
                {
                    instance.cachedTransform.localRotation = orientation;
                }
            }
            else
            {
                instance = Instantiate(data.ParticleSystemPrefab, config.Position, orientation);
            }

            instance.cachedTransform.localScale = Vector3.Scale(data.ParticleSystemPrefab.transform.localScale, config.Scale);
            instance.PlayParticleSystem(config.Duration, config.KeepRunning);

            e.ParticleSystemInstance = instance;
        }

        private void OnStopParticleSystem(StopParticleSystem e)
        {
            if (e.ParticleSystemInstance != null)
            {
                e.ParticleSystemInstance.StopParticleSystem();
            }
        }
        #endregion
    }
}
