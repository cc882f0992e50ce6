/*
 * Final-game bike boost of type Bike_Gun_FinalGame that can play an inspector-assigned particle
 * system.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalBikeBoostItem : BoostItem
    {
        [SerializeField]
        private ParticleSystem m_ParticleSystem;
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Bike_Gun_FinalGame;
            }
        }

      
        /// <summary>
        /// Does nothing when no particle system is assigned; otherwise starts it playing.
        /// </summary>
        public void Shoot()
        {
            if (m_ParticleSystem)
            {
                m_ParticleSystem.Play();
            }
        }
    }
}
