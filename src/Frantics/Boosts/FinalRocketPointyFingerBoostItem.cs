/*
 * Final-game boost of type Rocket_Finger_FinalGame that exposes its inspector-assigned ElectroPin
 * transform read-only and adds no behaviour of its own.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalRocketPointyFingerBoostItem : BoostItem
    {
        [SerializeField] private Transform m_ElectroPin;
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Rocket_Finger_FinalGame;
            }
        }

        public Transform ElectroPin
        {
            get
            {
                return m_ElectroPin;
            }
        }
    }
}
