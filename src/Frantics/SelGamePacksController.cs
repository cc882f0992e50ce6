/*
 * Lists the available game packs as scroll buttons. The player can open a pack in the custom
 * options screen, go to the add-pack screen, or delete a custom pack with the square button. Each
 * appearance destroys the pack buttons and rebuilds them from FlowConfig.AvailableGameSelections,
 * tinting custom and predefined packs differently and queuing focus onto the first. Highlighting a
 * pack records it in m_Selected; Update deletes the recorded pack when square is pressed. A button
 * maps back to its pack by sibling index minus one, so the list and the scroll children must keep
 * the same order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using LansaRex.UI;
using System.Collections.Generic;

using Frantics.Wrapper;

namespace Frantics
{
	public class SelGamePacksController : SelBaseScreenController
	{

		[SerializeField]
		private GameObject m_GamePackButtonPrefab;
		[SerializeField]
		private SelScrollView m_TopScroll = null;
		[SerializeField]
		private SelBaseScreenController m_AddPackScreenController = null;
		[SerializeField]
		private SelCustomOptionsController m_CustomOptionsController = null;

		[SerializeField]
		private SelMenuButton m_AddPackButton = null;

		/// <summary>
		/// Set by OnItemSelected for pack entries and cleared on appearance or when the add entry
		/// is highlighted. Deletion only runs while it is non-null.
		/// </summary>
		private GameObject m_Selected = null;

		/// <summary>
		/// At or above this count the add button is hidden and presses on it are ignored.
		/// </summary>
		const int MAX_PACK_COUNT = 20;

		List<SelGamePackButton> m_GamePackButtons = new List<SelGamePackButton>();

		// Use this for initialization
		void Awake()
		{
			m_TopScroll.OnItemPressed += OnItemPressed;
			m_TopScroll.OnItemSelected += OnItemSelected;

		}

		protected override void OnWillAppear()
		{
			// Cleared so a pack highlighted on a previous visit cannot be deleted before a new
			// highlight arrives.
			m_Selected = null;
			base.OnWillAppear();

			var buttons = Navigator.UIButtonsAvailable;
			buttons.SetAllButtons(new Dictionary<ButtonsAvailableType, string>()
			{
				{ ButtonsAvailableType.CIRCLE, "BTN_Back".NapLocalized() },
				{ ButtonsAvailableType.CROSS, "BTN_Select".NapLocalized() },
				{ ButtonsAvailableType.SQUARE, "BTN_Remove".NapLocalized() },
				{ ButtonsAvailableType.TRIANGLE, "BTN_Help".NapLocalized() },
				{ ButtonsAvailableType.SELECT, "BTN_Settings".NapLocalized() },
			});

			SelGamePackButton[] buttonPrefabs = m_TopScroll.GetComponentsInChildren<SelGamePackButton>();
			List<GameSelection> presets = FranticsSettings.FlowConfig.AvailableGameSelections;
			foreach (SelGamePackButton packButton in buttonPrefabs)
			{
				Destroy(packButton.gameObject);
			}
			bool first = true;
			foreach (GameSelection gs in presets)
			{
				List<Sprite> previewSprites = new List<Sprite>();
				// Games with no definition or no icon add no sprite, so a pack can show fewer
				// previews than it has games.
				foreach (var g in gs.Games)
				{
					var def = MinigameLoadingDefinitionsManager.Instance.GetDefinition(g);
					if (def != null && def.ServerGameIcon != null)
					{
						previewSprites.Add(def.ServerGameIcon);
					}
				}
				var p = Instantiate(m_GamePackButtonPrefab);
				SelGamePackButton packBtn = p.GetComponent<SelGamePackButton>();
				// OnItemSelected compares this text with "-1" to decide whether the remove hint is
				// faded.
				packBtn.ActionInfo = gs.CustomId.ToString();
				packBtn.Init(previewSprites, gs);
				packBtn.TintBorder(gs.IsCustom ? FranticsSettings.FlowConfig.MenuCustomPackTint : FranticsSettings.FlowConfig.MenuPredefinedPackTint);
				m_TopScroll.AddItem(packBtn.gameObject);


				// The first flag makes only the first pack button receive the delayed focus.
				if(first)
				{
					this.StartDelayedAction(() => {
						EventSystem.current.SetSelectedGameObject(packBtn.gameObject);
					}, 0.01f);
					first = false;
				}
			}

			// Add "Add Pack" button
			m_AddPackButton.gameObject.SetActive(FranticsSettings.FlowConfig.AvailableGameSelections.Count < MAX_PACK_COUNT);

			UpdateScrollNavigation(m_TopScroll);
		}

		protected override void Update()
		{
			base.Update();

			if (!IsActive || IsInTransititon)
			{
				return;
			}

			// The square key is read straight from Input through the PS4 map, and only when a pack
			// is highlighted.
			if (Input.GetKeyDown(GalvoNor.PS4ControllerMap.BUTTON_SQUARE) && m_Selected != null)
			{
				DeleteSelectedPack();
			}
		}

		private void DeleteSelectedPack()
		{
			GameObject go = m_Selected;
			// Sibling index minus one gives the pack's index in AvailableGameSelections, the same
			// mapping OnItemPressed uses.
			int index = go.transform.GetSiblingIndex() - 1;
			Debug.Log("Index:" + index);
			GameSelection gs = FranticsSettings.FlowConfig.AvailableGameSelections[index];
			bool focusAddPack = false;
			// Packs without a custom id are not deleted; for them only the add button and
			// navigation are refreshed.
			if (gs.CustomId != GameSelection.NO_ID)
			{
				ServerPrefs.Instance.DeleteGameSelection(gs);
				ServerPrefs.Instance.Save();

				// The array is gathered before go is destroyed. If buttons[index] was go itself,
				// Unity's null check is true afterwards and focus falls back to the add button.
				SelMenuButton[] buttons = m_TopScroll.GetComponentsInChildren<SelMenuButton>();
				SelMenuButton next = buttons[index];
				// Destroyed immediately rather than at frame end, so the navigation rebuilt below
				// no longer includes it.
				DestroyImmediate(go);
				if (next == null)
					focusAddPack = true;
				else
					EventSystem.current.SetSelectedGameObject(next.gameObject);
			}
			m_AddPackButton.gameObject.SetActive(FranticsSettings.FlowConfig.AvailableGameSelections.Count < MAX_PACK_COUNT);

			if (focusAddPack)
				EventSystem.current.SetSelectedGameObject(m_AddPackButton.gameObject);

			UpdateScrollNavigation(m_TopScroll);
		}

		private void OnItemPressed(GameObject item)
		{
			SelMenuButton a = item.GetComponent<SelMenuButton>();
			Debug.Log("Pressed button with action: " + a.ActionInfo);
			if (a.ActionInfo == "add")
			{
				// The cap is checked again here in case the add button is reached while at the
				// limit.
				if (FranticsSettings.FlowConfig.AvailableGameSelections.Count < MAX_PACK_COUNT)
				{
					m_AddPackScreenController.ResetScreen();
					Navigator.SwitchController(this, m_AddPackScreenController, SelScreenNavigator.TransitionType.Forward);
				}
			}
			else
			{
				// Find the selection
				int index = item.transform.GetSiblingIndex() - 1;
				GameSelection gs = FranticsSettings.FlowConfig.AvailableGameSelections[index];


				// The listed pack object itself is marked and handed over, so choices on the
				// options screen change this pack.
				gs.Mode = GameSelection.GameMode.CUSTOM_SESSION;
				m_CustomOptionsController.GameSelection = gs;
				m_CustomOptionsController.BackController = this;
				m_CustomOptionsController.SetOptionsAvailable(true, true, true);
				Navigator.SwitchController(this, m_CustomOptionsController, SelScreenNavigator.TransitionType.Forward);
			}
		}

		private void OnItemSelected(GameObject item)
		{
			SelMenuButton a = item.GetComponentInChildren<SelMenuButton>();
			// The square hint is faded for the add entry and for packs whose ActionInfo is "-1",
			// which cannot be deleted.
			if (a.ActionInfo == "-1" || a.ActionInfo == "add")
			{
				Navigator.UIButtonsAvailable.ChangeButtonsFaded(ButtonsAvailableType.SQUARE, true);
			}
			else
			{
				Navigator.UIButtonsAvailable.ChangeButtonsFaded(ButtonsAvailableType.SQUARE, false);
			}

			m_Selected = null;
			if (a.ActionInfo == "add")
			{
				Messages.SetMessage("GEN_ChoosePack".NapLocalized(), "GEN_MakePack".NapLocalized());
			}
			else
			{
				SelGamePackButton a2 = a as SelGamePackButton;
				if (a2)
				{
					Messages.SetMessage(a2.GamePack.LocalizedTitle, a2.GamePack.LocalizedDescription);
				}
				m_Selected = item;
			}
		}
	}
}
