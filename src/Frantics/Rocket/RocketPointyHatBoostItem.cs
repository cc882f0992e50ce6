/*
 * On initialization, grants the player a DoubleScore boost, skipping it when already owned, then
 * reapplies the player's current boosts.
 */
namespace Frantics.Rocket
{
	using Avatars;
	using Boosts;
	using GalvoNor;

	public class RocketPointyHatBoostItem : RocketBoostItem
	{
		public override void	Initialize(RocketPlayer player, RocketServerSceneContext sceneContext)
		{
			base.Initialize(player, sceneContext);

			if (!Player.PlayerData.OwnBoosts.Contains(BoostType.DoubleScore))
			{
				Player.PlayerData.AddBoost(BoostType.DoubleScore);
				Player.ApplyCurrentBoosts();
			}
		}
	}
}
