using System.Collections;
using GalvoNor;
using UnityEngine;

namespace Frantics.Particles
{
    /// <summary>
    /// The root component of a visual effect prefab: plays, scales and stops all the particle
    /// systems below it as one effect. A stopped effect lets its live particles finish and then
    /// destroys its object.
    /// </summary>
    public class FranticsParticleSystem : BaseGameObject
    {
        #region Private members
        private ParticleSystem[] m_ParticleSystems;
        private Vector3 m_OriginalScale = Vector3.one;
        private bool m_IsStopping;
        #endregion

        #region Unity methods
        protected override void Awake()
        {
            base.Awake();

            m_ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
            m_OriginalScale = cachedTransform.localScale;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Starts every particle system of the effect. With keepRunning it plays until
        /// StopParticleSystem; otherwise it stops after duration seconds, or, for a duration of
        /// zero or less, once its particle systems have ended by themselves. The scale it starts
        /// with is the one SetScale multiplies.
        /// </summary>
        public void PlayParticleSystem(float duration, bool keepRunning)
        {
            m_IsStopping = false;
            m_OriginalScale = cachedTransform.localScale;

            foreach (var ps in m_ParticleSystems)
            {
                ps.Play(false);
            }

            if (!keepRunning)
            {
                StartCoroutine(StopWhenDone(duration));
            }
        }

        /// <summary>
        /// Sets the effect's size as a multiple of its starting scale; 0 hides it.
        /// </summary>
        public void SetScale(float scale)
        {
            cachedTransform.localScale = m_OriginalScale * scale;
        }

        /// <summary>
        /// Stops emitting; the particles already out live on, then the object is destroyed.
        /// A second call while stopping does nothing.
        /// </summary>
        public void StopParticleSystem()
        {
            if (m_IsStopping)
            {
                return;
            }

            m_IsStopping = true;

            foreach (var ps in m_ParticleSystems)
            {
                ps.Stop(false);
            }

            StartCoroutine(DestroyWhenDead());
        }

        public bool IsAlive()
        {
            foreach (var ps in m_ParticleSystems)
            {
                if (ps != null && ps.IsAlive(false))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Private methods
        private IEnumerator StopWhenDone(float duration)
        {
            if (duration > 0f)
            {
                yield return new WaitForSeconds(duration);
            }
            else
            {
                yield return new WaitWhile(IsAlive);
            }

            StopParticleSystem();
        }

        private IEnumerator DestroyWhenDead()
        {
            yield return new WaitWhile(IsAlive);

            Destroy(cachedGameObject);
        }
        #endregion
    }
}
