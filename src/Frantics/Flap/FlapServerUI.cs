/*
 * Keeps the lives counters in the server UI in step with the round: each kill event lowers the
 * killed player's count by one, and each pre-round resets every count to StartingLifes and turns
 * the lives display on. Listeners exist only while the component is enabled, so events raised
 * while it is disabled are not counted.
 */
using System.Collections.Generic;

using Frantics.PlayerComponents;
using Frantics.UIServer;
using GalvoNor;

namespace Frantics.Flap
{
	public class FlapServerUI : UIServerGameSpecific
	{
		protected override void OnEnable()
		{
			base.OnEnable();

			KNEvents.Instance.AddListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.AddListener<FlapRoundEvent>(OnRoundEvent);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			KNEvents.Instance.RemoveListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.RemoveListener<FlapRoundEvent>(OnRoundEvent);
		}

		private void OnPlayerKilled(FlapPlayerKilledEvent e)
		{
			ServerPlayer player = GenericUI.SceneContext.PlayerManager.GetPlayerFromGuid(e.PlayerGUID);
			player.PlayerData.NumberOfLives--;
		}

		private void OnRoundEvent(FlapRoundEvent e)
		{
			switch(e.State)
			{
				case FlapRoundEvent.EState.PreRoundStarted:
					OnPreRoundStarted();
					break;
			}
		}

		private void OnPreRoundStarted()
		{
			List<ServerPlayer> players = GenericUI.SceneContext.PlayerManager.Players;
			for(int i = 0; i < players.Count; i ++)
			{
				players[i].PlayerData.NumberOfLives = FlapRules.Instance.StartingLifes;
				players[i].AvatarWidget.ShowLives = true;
			}
		}
	} // class FlapServerUI
} // namespace Frantics.Flap
