/*
 * Final-game boost of type Hot_TractorWheel_FinalGame; its AttachedToPlayer override only forwards
 * to the base with the same arguments.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalHotTractorWheelBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Hot_TractorWheel_FinalGame;
            }
        }

        public override void AttachedToPlayer(ServerPlayer player, bool resetTimer = true)
        {
            base.AttachedToPlayer(player, resetTimer);
        }
    }
}
