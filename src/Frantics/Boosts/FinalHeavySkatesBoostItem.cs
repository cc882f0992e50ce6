/*
 * Final-game boost of type Heavy_StompSkates_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalHeavySkatesBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Heavy_StompSkates_FinalGame;
            }
        }
    }
}
