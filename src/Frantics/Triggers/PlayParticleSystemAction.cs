/*
 * Starts a particle effect when fired and stops it on revert. With useParticlePool, the effect
 * comes from the pool at the triggering collider's position for duration seconds. That pooled
 * instance is kept so it can be stopped later, including on destroy. Otherwise the scene reference
 * target is played and stopped directly.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class PlayParticleSystemAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Play Particle System' Specific Settings")]
		[Tooltip("Reference to any particle system in the scene that should play when action is triggered.")]
		public ParticleSystem target						= null;
		
		[Tooltip("If this is enabled the Particle Pool is used to play the particle system.")]
		public bool useParticlePool							= false;
		
		[Tooltip("Reference to the type of particle system to use.")]
		public ParticleList.ParticleSystems pooledParticleSystem;

        #endregion Public




        #region Inspector Variables

        [Tooltip("How many seconds before the particle system will be returned to the pool.")]
		public float duration								= default;
		
		#endregion Inspector Variables
		
		
		#region Private
		
		private Frantics.Particles.FranticsParticleSystem m_ParticleSystem = null;
		
		#endregion Private
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			if (useParticlePool)
			{
                // A null collider places the pooled effect at the world origin.
                Vector3 position = other != null ? other.transform.position : Vector3.zero;
				m_ParticleSystem = ParticleHelper.PlayParticleSystem(pooledParticleSystem, position, Vector3.up, duration, false);
			}
			else if (target != null)
			{
				target.Play();
			}
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);

			if (useParticlePool)
			{
				if (m_ParticleSystem != null)
				{
					ParticleHelper.StopParticleSystem(m_ParticleSystem);
				}
			}
			else if (target != null)
			{
				target.Stop();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Stops the pooled instance this action last started when the action itself is
			// destroyed.
			if (this.m_ParticleSystem != null)
			{
				ParticleHelper.StopParticleSystem(this.m_ParticleSystem);
			}
		}
		
		#endregion Functions
		
		
	}
}
