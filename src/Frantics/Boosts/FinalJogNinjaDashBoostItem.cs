/*
 * Final-game boost of type Jog_Dash_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalJogNinjaDashBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Jog_Dash_FinalGame;
            }
        }
    }
}
