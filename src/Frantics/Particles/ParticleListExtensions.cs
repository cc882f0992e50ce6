using UnityEngine;

namespace Frantics.Particles
{
	/// <summary>
	/// Plays a listed particle system straight from its id, as ParticleHelper does.
	/// </summary>
	public static class ParticleListExtensions
	{
		public static FranticsParticleSystem PlayParticleSystem( this ParticleList.ParticleSystems particleSystem, Vector3 position, Vector3 normalVector, float duration = -1, bool keepRunning = false, Transform followTransform = null )
		{
			return ParticleHelper.PlayParticleSystem( particleSystem, position, normalVector, duration, keepRunning, followTransform );
		}
	}
}
