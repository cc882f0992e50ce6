/*
 * Final-game boost of type Psycho_Lance_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalPsychoLanceBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Psycho_Lance_FinalGame;
            }
        }
    }
}
