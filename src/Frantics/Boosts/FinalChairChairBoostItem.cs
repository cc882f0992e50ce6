/*
 * Final-game boost of type Chair_Chair_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalChairChairBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Chair_Chair_FinalGame;
            }
        }
    }
}
