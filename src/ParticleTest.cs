/*
 * From the context menu, plays the chosen particle effect at a fixed inspector position and
 * normal, for previewing effects.
 */
using UnityEngine;

public class ParticleTest : MonoBehaviour {

	[SerializeField] Vector3 m_SpawnPosition;
	[SerializeField] Vector3 m_Normal;
	[SerializeField] ParticleList.ParticleSystems m_Particle;

	[ContextMenu("Spawn Particle")]
	void SpawnParticle()
	{
		ParticleHelper.PlayParticleSystem(m_Particle, m_SpawnPosition, m_Normal, -1f, false, null, false);
	}
	
}
