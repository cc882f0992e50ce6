/*
 * Serializable entries that pair a name and an integer id with a particle prefab, and an asset
 * holding a list of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Particles
{
    [System.Serializable]
    public class FranticsParticleSystemData
    {
        public string Name;
        public int GUID;
        public FranticsParticleSystem ParticleSystemPrefab;
    }

    public class ParticleManagerData : ScriptableObject
    {
        [SerializeField]
        private List<FranticsParticleSystemData> m_ParticleSystems;
        /// <summary>
        /// Returns the serialized list itself, so callers that change it change the asset's list.
        /// </summary>
        public List<FranticsParticleSystemData> ParticleSystems { get { return m_ParticleSystems; } }
        
    }
    
}
