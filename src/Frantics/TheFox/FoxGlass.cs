/*
 * Keeps a single glass alive across scene loads and makes its liquid splash when tilted. Start
 * removes any second copy, then spawns a looping splash effect parented to the liquid surface.
 * FixedUpdate turns emission on while the surface's up axis leans more than m_SplashAngle degrees
 * from its parent's up, and points the emitter toward the tilt.
 */
using Frantics.Particles;
using LansaRex;
using UnityEngine;

namespace Frantics.TheFox
{
    public class FoxGlass : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody m_LiquidSurface;

        [SerializeField]
        private ParticleList.ParticleSystems m_SplashPRT;
        private ParticleSystem m_Particles;

        [SerializeField]
        private float m_SplashAngle = 25;

        private static FoxGlass s_Instance;

        #region Unity Methods

        private void Start()
        {
            if (s_Instance != null && s_Instance != this)
            {
                // Destroy waits for the end of the frame; FixedUpdate must not run on this copy,
                // whose particles were never set.
                this.enabled = false;
                Destroy(this.gameObject);
                return;
            }
            s_Instance = this;

            DontDestroyOnLoad(this.gameObject);

            var particleSystem = ParticleHelper.PlayParticleSystem(this.m_SplashPRT, this.m_LiquidSurface.position, this.m_LiquidSurface.transform.parent.up, keepRunning: true);
            // attach particle system to the liquid
            particleSystem.transform.SetParent(this.m_LiquidSurface.transform);
            particleSystem.transform.localPosition = Vector3.zero;

            // we really only need access to like one particle system
            this.m_Particles = particleSystem.GetComponentInChildren<ParticleSystem>();
        }

        private void FixedUpdate()
        {
            var dotp=Vector3.Dot(this.m_LiquidSurface.transform.up, this.m_LiquidSurface.transform.parent.up);
            // The dot product of two unit vectors is the cosine of the angle between them. A dot
            // of 0.9 gives about 25.8°, just above the default 25.
            var angle=Mathf.Acos(dotp) * Mathf.Rad2Deg;
            this.m_Particles.SetEmissionEnabled(angle > this.m_SplashAngle);

            if (this.m_Particles.emission.enabled)
            {
                // tilting dir
                var dir = this.m_LiquidSurface.transform.parent.up - this.m_LiquidSurface.transform.up;
                // dir is not normalized, so the offset grows with tilt. At 25° its length is about
                // 0.43, which puts the emitter about 0.026 from the surface centre.
                this.m_Particles.transform.position = this.m_Particles.transform.parent.position + dir * 0.06f;
                this.m_Particles.transform.forward = dir.normalized;
            }
        }

        #endregion
   }
}
