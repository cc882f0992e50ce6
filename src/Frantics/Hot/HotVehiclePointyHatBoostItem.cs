/*
 * Initializes the boost item and, if the player does not already own the DoubleScore boost, grants
 * it and re-applies the player's current boosts.
 */
using UnityEngine;
using Frantics.Boosts;
using Frantics.Hot;

namespace Frantics.Hot
{
    public class HotVehiclePointyHatBoostItem : HotVehicleBoostItem
    {        
        public override void Initialize(HotPlayer player, HotSceneContext sceneContext)
        {
            // Runs first so that Player is set before it is read below.
            base.Initialize(player, sceneContext);

            // Validate and add if missing
            if (!Player.PlayerData.OwnBoosts.Contains(BoostType.DoubleScore))
            {
                Player.PlayerData.AddBoost(BoostType.DoubleScore);
                Player.ApplyCurrentBoosts(true);
            }
        }
    }
}
