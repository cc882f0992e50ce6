/*
 * Client list for choosing a minigame. SetGameIds looks up each id's minigame and builds one
 * button per game, in reverse id order, each tinted for the local player. Clicking a single-mode
 * game reports it with mode 0 right away. Clicking a multi-mode game replaces the list with one
 * button per game mode, and the chosen mode is reported through OnMinigameSelected.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Frantics.UI;
using Frantics.Wrapper;
using GalvoNor;
using Frantics.Core;

namespace Frantics.Walk
{
	public class WalkClientEnabledGamesUI : BaseGameObject 
	{
		/// <summary>
		/// mode is 0 when the chosen game uses a single mode.
		/// </summary>
		public delegate void MinigameSelected(byte gameId, byte mode);
		
		private byte[] m_GameIds;
		[SerializeField] RectTransform m_listContainer;
		[SerializeField] GameObject m_ButtonPrefab;
		[SerializeField] UIPlayerAvatarWidget_Client m_avatarWidget;

		/// <summary>
		/// It is invoked without a null check, so it must be assigned before any button is clicked.
		/// </summary>
		public MinigameSelected OnMinigameSelected;

		private System.Collections.Generic.List<GameObject> m_buttons = new System.Collections.Generic.List<GameObject>();

		public void SetPlayer(PlayerData p) 
		{
			m_avatarWidget.Player = p;
			m_avatarWidget.gameObject.SetActive(true);
		}

		public void SetGameIds(byte[] gameIds)
		{
			m_GameIds = gameIds;
			MiniGame[] minigames = (from gId in gameIds select EnabledGames.Instance.GetMinigame(gId)).ToArray();
			CreateListOfEnabledGames(minigames, gameIds);
		}
		
		private void CleanListOfEnabledGames()
		{
			foreach (GameObject item in m_buttons)
			{
				Destroy(item);
			}
		}

		private void CreateListOfEnabledGames(MiniGame[] miniGames, byte[] ids)
		{
			CleanListOfEnabledGames();

			// Both arrays are reversed together so ids[i] still belongs to miniGames[i]: ids {1,
			// 2, 3} list games 3, 2, 1.
			miniGames = (from i in miniGames.Reverse() select i).ToArray();
			ids = (from i in ids.Reverse() select i).ToArray();

			for (int i = 0; i < miniGames.Length; i++)
			{
				GameObject newButton_GO = (GameObject)Instantiate(m_ButtonPrefab, m_listContainer, false);
				newButton_GO.transform.localScale = Vector3.one;

				newButton_GO.GetComponent<LayoutElement>().preferredHeight = 400f;

				newButton_GO.GetComponentInChildren<TMP_Text>().SetNapText(miniGames[i].displayName.NapLocalizedUpper());
				// Copied into locals so each button's lambda keeps its own id and mode flag
				// instead of the loop variable i.
				byte id = ids[i];
				bool multipleModes = miniGames[i].UsesMultipleGameModes;
				newButton_GO.GetComponent<Button>().onClick.AddListener(() => 
				{
					AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
					OnMinigameClicked(id, multipleModes);
				});

				newButton_GO.gameObject.SetActive(false);
				// The graphic is looked up with includeInactive true and set while the button is
				// inactive, then the button is turned back on.
				newButton_GO.GetComponentInChildren<PlayerColoredGraphic>(true).SetPlayer(PlayerData.LocalData);
				newButton_GO.gameObject.SetActive(true);

				m_buttons.Add(newButton_GO);
			}
		}

		private void OnMinigameClicked(byte gameId, bool showGameModes)
		{
			if(!showGameModes)
			{
				OnMinigameSelected(gameId, 0);
				return;
			}

			CleanListOfEnabledGames();

			foreach(EGameMode mode in System.Enum.GetValues(typeof(EGameMode)))
			{
				// The enum member with value 0 gets no button.
				if((byte)mode == 0)
					continue;

				// Disable Hard until needed
				if(mode == EGameMode.HARD)
					continue;

				GameObject newButton_GO = (GameObject)Instantiate(m_ButtonPrefab, m_listContainer, false);
				newButton_GO.transform.localScale = Vector3.one;
				newButton_GO.GetComponent<LayoutElement>().preferredHeight = 400f;

				newButton_GO.GetComponentInChildren<TMP_Text>().SetNapText(mode.ToString().ToUpper());
				newButton_GO.GetComponent<Button>().onClick.AddListener(() =>
				{
					AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
					// mode is a foreach variable, so each lambda captures the value from its own
					// iteration.
					OnMinigameSelected(gameId, (byte)mode);
				});

				newButton_GO.gameObject.SetActive(false);
				newButton_GO.GetComponentInChildren<PlayerColoredGraphic>(true).SetPlayer(PlayerData.LocalData);
				newButton_GO.gameObject.SetActive(true);

				m_buttons.Add(newButton_GO);
			}
		}
	}
}
