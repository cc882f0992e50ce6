/*
 * Runs a custom-session options screen. Two cycling switches set the final-game mode and
 * intermezzo mode of a GameSelection, and a play button checks and launches that selection. Awake
 * wires the button clicks and calls ResetScreen, which installs a fresh selection; the pack list
 * screen later replaces it with its own pack before navigating here. OnWillAppear refreshes the
 * switch labels and the message panel from the selection, then rebuilds wrap-around vertical
 * navigation over the visible buttons. Play stores custom selections in ServerPrefs before handing
 * the selection to the navigator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LansaRex.UI;

namespace Frantics
{
	public class SelCustomOptionsController : SelBaseScreenController
	{
		public SelBaseScreenController BackController { set { m_BackController = value; } }

		[SerializeField]
		private Button m_FinalGameButton = null;
		[SerializeField]
		private Button m_IntermezzoButton = null;
		[SerializeField]
		private Button m_PlayButton = null;
		[SerializeField]
		private SelBaseScreenController m_PackListController = null;

		/// <summary>
		/// Switch clicks change this object in place. When the pack list assigns one of its listed
		/// packs here, the changes land on that same shared ScriptableObject instance.
		/// </summary>
		public GameSelection GameSelection = null;

		private void Awake()
		{
			m_FinalGameButton.onClick.AddListener(() =>
			{
				SwitchFinal();
			});
			m_IntermezzoButton.onClick.AddListener(() =>
			{
				SwitchIntermezzo();
			});
			m_PlayButton.onClick.AddListener(() =>
			{
				Play();
			});

			// Calling ResetScreen here means GameSelection is non-null before any click handler
			// can run.
			ResetScreen();
		}

		public override GameObject FindDefaultSelectable()
		{
			return m_PlayButton.gameObject;
		}

		/// <summary>
		/// Hidden switches are inactive, so OnWillAppear leaves them out of the navigation loop.
		/// </summary>
		public void SetOptionsAvailable(bool finalEnabled, bool intermezzosEnabled, bool tutorialsEnabled)
		{
			m_FinalGameButton.gameObject.SetActive(finalEnabled);
			m_IntermezzoButton.gameObject.SetActive(intermezzosEnabled);
		}

		public override void ResetScreen()
		{
			base.ResetScreen();

			// Each reset discards the previous selection and starts from a new default instance.
			GameSelection = ScriptableObject.CreateInstance<GameSelection>();
		}

		private void SwitchFinal()
		{
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);

			// Moves to the next underlying value modulo 3, so 0→1→2→0. Only underlying values 0 to
			// 2 can be reached by clicking.
			GameSelection.FinalMode = (GameSelection.FinalGameMode)(((byte)GameSelection.FinalMode + 1) % 3);

			UpdateUI();
		}

		private void SwitchIntermezzo()
		{
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);

			// Same three-step cycle as the final switch, here cast through int instead of byte.
			GameSelection.IntermezzoMode = (GameSelection.IntermezzosMode)(((int)GameSelection.IntermezzoMode + 1) % 3);

			UpdateUI();
		}

		private void UpdateUI()
		{
			if (GameSelection == null)
				return;

			string descriptionText = string.Empty;
			string intermezzosText = string.Empty;

			// If the mode matches none of these cases, both texts stay empty and the switch shows
			// a blank label.
			switch (GameSelection.IntermezzoMode)
			{
				case GameSelection.IntermezzosMode.Off:
					intermezzosText = "GEN_Off".NapLocalized();
					descriptionText = "GEN_Menu_Cust_Game_Message_BC_Off".NapLocalized();
					break;
				case GameSelection.IntermezzosMode.On:
					intermezzosText = "GEN_On".NapLocalized();
					descriptionText = "GEN_Menu_Cust_Game_Message_BC_Full".NapLocalized();
					break;
				case GameSelection.IntermezzosMode.Auto:
					intermezzosText = "GEN_Auto".NapLocalized();
					descriptionText = "GEN_Menu_Cust_Game_Message_BC_Auto".NapLocalized();
					break;
			}

			// The switch receives the mode's integer value as its state and the localized word as
			// its label.
			SetButtonState(m_IntermezzoButton, (int)GameSelection.IntermezzoMode, intermezzosText);

			string finalGameDescription = string.Empty;
			string finalGameText = string.Empty;

			switch (GameSelection.FinalMode)
			{
				case GameSelection.FinalGameMode.Off:
					finalGameText = "GEN_Menu_Ending_Normal".NapLocalized();
					finalGameDescription = "GEN_Menu_Cust_Game_Message_Final_None".NapLocalized();
					break;
				case GameSelection.FinalGameMode.On:
					finalGameText = "FINAL_Title".NapLocalized();
					finalGameDescription = "GEN_Menu_Cust_Game_Message_Final_On".NapLocalized();
					break;
				case GameSelection.FinalGameMode.CrownAuction:
					finalGameText = "FINAL_Title_Crown".NapLocalized();
					finalGameDescription = "GEN_Menu_Cust_Game_Message_Final_Off".NapLocalized();
					break;
			}

			SetButtonState(m_FinalGameButton, (byte)GameSelection.FinalMode, finalGameText);

			// The final-game description comes first, then the intermezzo description, joined by
			// one space.
			string message = string.Format("{0} {1}", finalGameDescription, descriptionText);

			Messages.SetMessage("GEN_NewPack".NapLocalized(), message);
		}

		private void SetBoolButtonState(Button btn, bool value)
		{
			btn.GetComponent<SelSwitchButton>().Value = value ? 1 : 0;
		}

		private void SetButtonState(Button btn, int value, string text)
		{
			// BoolMode is turned off so the switch shows a multi-state value rather than on/off.
			btn.GetComponent<SelSwitchButton>().BoolMode = false;
			btn.GetComponent<SelSwitchButton>().Value = value;
			btn.GetComponent<SelSwitchButton>().Text = text;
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

			UpdateUI();


			// The list order (final, intermezzo, play) is the vertical order used for up/down
			// links, and it holds only active buttons.
			List<Button> candidateSelectables = new List<Button>();
			if (m_FinalGameButton.gameObject.activeInHierarchy)
				candidateSelectables.Add(m_FinalGameButton);
			if (m_IntermezzoButton.gameObject.activeInHierarchy)
				candidateSelectables.Add(m_IntermezzoButton);
			if (m_PlayButton.gameObject.activeInHierarchy)
				candidateSelectables.Add(m_PlayButton);

			// The last entry is handled before the first, so with exactly one visible button it
			// links to itself.
			for (int i = 0; i < candidateSelectables.Count; ++i)
			{
				Button b = candidateSelectables[i];
				ButtonActions buttonActions = b.GetComponent<ButtonActions>();
				if (buttonActions != null)
				{
					// Removing the handler before adding it keeps repeated appearances from
					// stacking duplicate handlers.
					buttonActions.OnItemSelected -= ItemSelected;
					buttonActions.OnItemSelected += ItemSelected;
				}
				UnityEngine.UI.Navigation n = b.navigation;
				n.mode = Navigation.Mode.Explicit;
				// The last button wraps down to the first, and the first wraps up to the last.
				// With two buttons, index 0 gets up=1 and down=1, and index 1 gets up=(1+1)%2=0
				// and down=0.
				if (i == candidateSelectables.Count - 1)
				{
					n.selectOnUp = candidateSelectables[(i + candidateSelectables.Count - 1) % candidateSelectables.Count];
					n.selectOnDown = candidateSelectables[0];
				}
				else
				if (i == 0)
				{
					n.selectOnUp = candidateSelectables[candidateSelectables.Count - 1];
					n.selectOnDown = candidateSelectables[i + 1];
				}
				else
				{
					n.selectOnUp = candidateSelectables[i - 1];
					n.selectOnDown = candidateSelectables[i + 1];
				}

				// Navigation is a struct copy, so the edited value only takes effect once it is
				// assigned back.
				b.navigation = n;
			}
		}

		private void ItemSelected(GameObject item)
		{
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
		}

		private void Play()
		{
			Debug.Log("Selection: " + GameSelection);
			// An invalid selection logs a warning and stays on this screen, without being saved or
			// played.
			if (!GameSelection.IsValid(FranticsSettings.FlowConfig))
			{
				Debug.LogWarning("Selection not playable!");
				return;
			}

			// Only custom selections are written to ServerPrefs; other selections are played
			// without being stored.
			if (GameSelection.IsCustom)
				ServerPrefs.Instance.SaveGameSelection(GameSelection);

			AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
			Navigator.PlayGames(GameSelection);
		}
	}

}
