/*
 * Final-game boost of type Trappy_Mine_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Boosts
{
    public class FinalTrappyMineBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Trappy_Mine_FinalGame;
            }
        }
    }
}
