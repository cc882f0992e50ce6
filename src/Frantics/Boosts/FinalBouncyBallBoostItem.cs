/*
 * Final-game boost of type BouncyBall_Ball_FinalGame; it adds no other behaviour to BoostItem.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalBouncyBallBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.BouncyBall_Ball_FinalGame;
            }
        }
    }
}
