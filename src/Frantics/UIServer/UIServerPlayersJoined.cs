/*
 * Keeps a label showing how many players have joined. At zero it shows a connect prompt; otherwise
 * it shows the count out of 4. The scene context injected in Awake supplies the count for the add
 * and remove handlers.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using TMPro;
using UnityEngine;

namespace Frantics.UIServer
{
	public class UIServerPlayersJoined : GalvoNor.BaseGameObject, ISceneContextInjector
	{
		[SerializeField]
		private TMP_Text m_Text;

		public ServerSceneContext SceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
		}

		public void OnPlayerAdded(ServerPlayer player)
		{
			UpdateJoinedPlayers(SceneContext.PlayerManager.PlayerCount);
		}

		public void OnPlayerRemoved(ServerPlayer player)
		{
			UpdateJoinedPlayers(SceneContext.PlayerManager.PlayerCount);
		}

		public void UpdateJoinedPlayers(int playersJoined)
		{
			string text = string.Empty;

			if (playersJoined == 0)
			{
				text = "GEN_Connect".NapLocalized();
			}
			else
			{
				// The maximum shown is always 4, whatever the player manager holds.
				text = "GEN_JoinedXofY".NapLocalized(playersJoined, 4);
			}

			m_Text.SetNapText(text);
		}
	}
}
