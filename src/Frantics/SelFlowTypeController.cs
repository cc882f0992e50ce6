/*
 * Top-level menu for choosing a session type: quick game, custom session or fox picks, shown as
 * entries in a scroll view. A press dispatches on the entry's ActionInfo string. Quick and custom
 * move forward to their screens, while fox asks the flow config for a pick and plays it at once if
 * valid. Highlighting an entry writes its description to the message panel. Update turns the back
 * button into cancelling the navigator.
 */
using LansaRex.Build;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using LansaRex.UI;

namespace Frantics
{
	public class SelFlowTypeController : SelBaseScreenController
	{

		[SerializeField]
		private SelScrollView m_TopScroll = null;
		[SerializeField]
		private SelMenuButton m_FoxPicksButton = null;
		[SerializeField]
		private SelMenuButton m_CustomSessionButton = null;
		[SerializeField]
		private SelMenuButton m_QuickGameButton = null;

		[SerializeField]
		private SelBaseScreenController m_GamePacksScreenController = null;
		[SerializeField]
		private SelBaseScreenController m_QuickgamePickerController = null;
		[SerializeField]
		private SelCustomOptionsController m_CustomOptionsController = null;

		// Use this for initialization
		void Awake()
		{
			// The scroll view's press and highlight events drive all of this screen's behavior.
			m_TopScroll.OnItemPressed += OnItemPressed;
			m_TopScroll.OnItemSelected += OnItemSelected;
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
		}

		private void OnItemPressed(GameObject item)
		{
			SelMenuButton a = item.GetComponentInChildren<SelMenuButton>();
			// The message panel is made visible before dispatch, for whichever screen follows.
			Messages.IsVisible = true;
			if (a.ActionInfo == "quick")
			{
				Navigator.SwitchController(this, m_QuickgamePickerController, SelScreenNavigator.TransitionType.Forward);
			}
			else
			if (a.ActionInfo == "custom")
			{
				Navigator.SwitchController(this, m_GamePacksScreenController, SelScreenNavigator.TransitionType.Forward);
			}
			else
			if (a.ActionInfo == "fox")
			{
				var fp = FranticsSettings.FlowConfig.GetMeAFoxPick();
				fp.Mode = GameSelection.GameMode.FOX_PICKS;
				if (fp != null)
				{
					// An invalid fox pick logs a warning and leaves the menu where it is.
					if (!fp.IsValid(FranticsSettings.FlowConfig))
					{
						Debug.LogWarning("Selection not playable!");
						return;
					}
					Navigator.PlayGames(fp);
				}
			}
		}

		public override GameObject FindDefaultSelectable()
		{
			return m_FoxPicksButton.gameObject;
		}

		protected override void Update()
		{
			base.Update();

			var japanMode = RuntimeBuildSettings.RuntimeInstance.IsJapanBuild();

			// Input is ignored while the screen is inactive or mid-transition.
			if (!IsActive || IsInTransititon)
			{
				return;
			}

			// In Japan builds the back action is read from the Submit button instead of Cancel.
			if (LansaRex.WindowFocusManager.GetButtonDown(transform, japanMode ? "Submit" : "Cancel"))
			{
				Navigator.CancelNavigator();
			}
		}

		private void OnItemSelected(GameObject item)
		{
			SelMenuButton a = item.GetComponentInChildren<SelMenuButton>();
			// An unrecognized ActionInfo leaves the current message unchanged.
			if (a.ActionInfo == "quick")
			{
				Messages.SetMessage("GEN_QuickGame".NapLocalized(), "GEN_QuickGameDesc".NapLocalized());
			}
			else
			if (a.ActionInfo == "custom")
			{
				Messages.SetMessage("GEN_CustomSession".NapLocalized(), "GEN_ChoosePackDesc".NapLocalized());
			}
			else if (a.ActionInfo == "fox")
			{
				Messages.SetMessage("GEN_FoxPick_A".NapLocalized(), "GEN_FoxPackDesc".NapLocalized());
			}
		}
	}

}
