using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Helpers on particle systems.
	/// </summary>
	public static class ParticleSystemExtensions
	{
		/// <summary>
		/// Turns the emission module on or off; particles already emitted live on.
		/// </summary>
		public static void SetEmissionEnabled(this ParticleSystem particleSystem, bool enabled)
		{
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			emission.enabled = enabled;
		}

		/// <summary>
		/// The longest start lifetime of the particles, in seconds.
		/// </summary>
		public static float GetStartLifetime(this ParticleSystem particleSystem)
		{
			return particleSystem.main.startLifetime.constantMax;
		}
	}
}
