/*
 * Final-game boost of type Flap_Jetpack_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalFlapJetpackBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Flap_Jetpack_FinalGame;
            }
        }
    }
}
