/*
 * Final-game boost of type Ice_FreezeRay_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalIceBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Ice_FreezeRay_FinalGame;
            }
        }
    }
}
