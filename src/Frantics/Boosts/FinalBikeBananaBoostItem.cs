/*
 * Reports the boost type Bike_Gun_FinalGame, the same value FinalBikeBoostItem returns, and adds
 * nothing else to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Boosts
{
    public class FinalBikeBananaBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Bike_Gun_FinalGame;
            }
        }
    }
}
