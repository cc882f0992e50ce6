/*
 * Provides static entry points for starting and stopping particle effects through the KNEvents
 * bus. The play overloads pack their arguments into a ParticleManager.PlayConfig, and the enum
 * overloads first turn the enum into a name with ParticleList.Get. Every play path ends in the
 * config overload, which raises a PlayParticleSystem event and returns whatever instance the event
 * carries afterwards. Stopping raises a StopParticleSystem event for a given instance.
 */
using Frantics.Particles;
using UnityEngine;

public class ParticleHelper
{
	/// <summary>
	/// NONE, or an unmapped value, makes Get return null, and that null is passed on as the name.
	/// </summary>
	public static FranticsParticleSystem PlayParticleSystem( ParticleList.ParticleSystems particleSystem, Vector3 position, Vector3 normalVector, float duration = -1, bool keepRunning = false, Transform followTransform = null, bool ignoreFollowRotation = false )
	{
		string name = ParticleList.Get( particleSystem );
		return PlayParticleSystem( name, position, normalVector, duration, keepRunning, followTransform, ignoreFollowRotation );
	}
	
	public static FranticsParticleSystem PlayParticleSystem( ParticleList.ParticleSystems particleSystem, Vector3 position, Vector3 normalVector, Vector3 scale, float duration = -1, bool keepRunning = false, Transform followTransform = null, bool ignoreFollowRotation = false )
	{
		string name = ParticleList.Get( particleSystem );
		return PlayParticleSystem( name, position, normalVector, scale, duration, keepRunning, followTransform, ignoreFollowRotation );
	}

	/// <summary>
	/// Scale is not set here, so PlayConfig keeps its own default scale. A duration of -1 is the
	/// default when none is given.
	/// </summary>
	public static FranticsParticleSystem PlayParticleSystem( string particleSystemName, Vector3 position, Vector3 normalVector, float duration = -1, bool keepRunning = false, Transform followTransform = null, bool ignoreFollowRotation = false )
	{
		return PlayParticleSystem( new ParticleManager.PlayConfig()
		{
			Name 					= particleSystemName,
			Position 				= position,
			NormalVector 			= normalVector,
			Duration 				= duration,
			KeepRunning 			= keepRunning,
			FollowTransform 		= followTransform,
			IgnoreFollowRotation	= ignoreFollowRotation,
		} );
	}
	
	public static FranticsParticleSystem PlayParticleSystem( string particleSystemName, Vector3 position, Vector3 normalVector, Vector3 scale, float duration = -1, bool keepRunning = false, Transform followTransform = null, bool ignoreFollowRotation = false )
	{
		return PlayParticleSystem( new ParticleManager.PlayConfig()
		{
			Name 					= particleSystemName,
			Position 				= position,
			NormalVector 			= normalVector,
			Scale 					= scale,
			Duration 				= duration,
			KeepRunning 			= keepRunning,
			FollowTransform 		= followTransform,
			IgnoreFollowRotation	= ignoreFollowRotation,
		} );
	}
	
	public static FranticsParticleSystem PlayParticleSystem( ParticleManager.PlayConfig c )
	{
		Frantics.Particles.PlayParticleSystem evt = new Frantics.Particles.PlayParticleSystem()
		{
			Config = c,
		};
		
		// The returned instance is whatever ParticleSystemInstance holds once Raise returns.
		GalvoNor.KNEvents.Instance.Raise( evt );
		
		return evt.ParticleSystemInstance;
	}
	
	public static void StopParticleSystem( FranticsParticleSystem particleSystemInstance )
	{
		// A null instance returns at once, and no event is raised.
		if ( particleSystemInstance == null )
		{
			return;
		}
		
		GalvoNor.KNEvents.Instance.Raise( new Frantics.Particles.StopParticleSystem()
		{
			ParticleSystemInstance = particleSystemInstance,
		} );
	}
}
