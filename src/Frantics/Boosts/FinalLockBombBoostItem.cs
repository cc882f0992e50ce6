/*
 * Final-game boost of type Lock_PlaceBomb_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Boosts
{
    public class FinalLockBombBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Lock_PlaceBomb_FinalGame;
            }
        }
    }
}
