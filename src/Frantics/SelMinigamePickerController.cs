/*
 * Lets the player pick a minigame to add to a custom flow. Start creates one button per name in
 * FlowConfig.SelectableMinigames, resolved to minigames and sorted by difficulty, and does so once
 * for the screen's lifetime. Highlighting shows the game's name, description, color and difficulty
 * in the message panel. Pressing hands the minigame to m_CustomFlowController.AddGame and goes
 * back. Back transitions use the Top type set in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LansaRex.UI;
using UnityEngine.UI;

namespace Frantics
{
	public class SelMinigamePickerController : SelBaseScreenController
	{
		[SerializeField]
		private SelScrollView m_TopScroll = null;
		[SerializeField]
		private GameObject m_TopButtonPrefab = null;
		[SerializeField]
		private SelCustomFlowController m_CustomFlowController = null;


		// Use this for initialization
		void Awake()
		{
			m_TopScroll.OnItemPressed += OnItemPressed;
			m_TopScroll.OnItemSelected += OnItemSelected;

			m_DefaultBackTransition = SelScreenNavigator.TransitionType.Top;
		}

		private void Start()
		{
			// OrderBy is a stable sort, so games with equal difficulty keep their order from the
			// config.
			var gamesToCreate = FranticsSettings.FlowConfig.SelectableMinigames.Select(name => (Frantics.Wrapper.EnabledGames.Instance.GetMinigame(name))).OrderBy(x => x.Difficulty).ToList();

			foreach (var game in gamesToCreate)
			{
				var p = Instantiate(m_TopButtonPrefab);
				SelMinigameButton a = p.GetComponent<SelMinigameButton>();
				a.ActionInfo = game.levelName;
				a.Minigame = game;
				m_TopScroll.AddItem(a.gameObject);
			}
		}

		protected override void OnWillAppear()
		{
			base.OnWillAppear();

			var buttons = Navigator.UIButtonsAvailable;
			buttons.SetAllButtons(new Dictionary<ButtonsAvailableType, string>()
			{
				{ ButtonsAvailableType.CIRCLE, "BTN_Back".NapLocalized() },
				{ ButtonsAvailableType.CROSS, "BTN_Select".NapLocalized() },
				{ ButtonsAvailableType.TRIANGLE, "BTN_Help".NapLocalized() },
				{ ButtonsAvailableType.SELECT, "BTN_Settings".NapLocalized() },
			});

			// The buttons are created only once in Start, but navigation is rebuilt on every
			// appearance.
			UpdateScrollNavigation(m_TopScroll);
		}

		private void OnItemPressed(GameObject item)
		{
			SelMinigameButton a = item.GetComponent<SelMinigameButton>();
			Debug.Log("Pressed minigame: " + a.Minigame.levelName);
			m_CustomFlowController.AddGame(a.Minigame);
			// The screen closes right after a pick, so each visit adds exactly one game.
			GoBack();
		}

		private void OnItemSelected(GameObject item)
		{
			SelMinigameButton a = item.GetComponent<SelMinigameButton>();
			Messages.SetMessage(a.Minigame.displayName.NapLocalized(), a.Minigame.Description.NapLocalized(), a.Minigame.UIColor, a.Minigame.Difficulty);
		}

	}
}
