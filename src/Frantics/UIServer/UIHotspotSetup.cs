/*
 * Two-page confirmation dialog for toggling the PS4 hotspot. The first Yes shows what will happen;
 * the second hides the dialog and starts or stops the hotspot depending on whether it is running.
 * The text for each page is chosen from the hotspot's current state.
 */
using DG.Tweening;
using Frantics.Core;
using GalvoNor;
using LansaRex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Frantics.UIServer
{
	[RequireComponent(typeof(CanvasGroup))]
	public class UIHotspotSetup : SelectableNavigationBase
	{
		private static UIHotspotSetup m_Instance = null;
		public static UIHotspotSetup Instance { get { return m_Instance; } }

		[SerializeField]
		TMP_Text	m_MessageText;

		CanvasGroup m_CanvasGroup;
		int m_Page = 0;

		protected override void Awake()
		{
			// Only the first instance becomes the static Instance; later ones still run but cannot
			// be reached through it.
			if (m_Instance == null)
				m_Instance = this;
			m_CanvasGroup = GetComponent<CanvasGroup>();
			Show (false);

			KNEvents.Instance.AddListener<UIOptions.VisibilityChanged> (OnOptionsVisibilityChanged);

			base.Awake();
		}

		void OnOptionsVisibilityChanged(UIOptions.VisibilityChanged e)
		{
			// If the options menu opens while this dialog is visible, the dialog is made
			// transparent and removed from the focus stack.
			if( IsVisible && e.Visible )
			{
				m_CanvasGroup.alpha = 0 ;
				if( WindowFocusManager.Instance )
				{
					WindowFocusManager.Instance.PopWithoutFocus(this);
				}
			}
		}

		public void Show(bool show)
		{
			// Every Show call, including a hide, restarts at page 0.
			m_Page = 0;

			m_CanvasGroup.alpha = show ? 1 : 0;
			if( show )
			{
				WindowFocusManager.Instance.PushFocus (this);
				RefreshPage();
			}
			else 
			{ 
				if ( WindowFocusManager.Instance )
				{
					WindowFocusManager.Instance.PopFocus (this);
				}
			}
		}

		public void ClickedYes()
		{
			if (m_Page == 0)
			{
				++m_Page;
				RefreshPage ();
			}
			else 
			{
				Show (false);
				bool hotspotIsRunning = MyNetworkManager.Instance.IsPS4HotspotRunning ();

				if (hotspotIsRunning)
					MyNetworkManager.Instance.StopPS4Hotspot (); 
				else
					MyNetworkManager.Instance.StartPS4Hotspot ();
			}
		}

		void RefreshPage()
		{
			bool hotspotIsRunning = MyNetworkManager.Instance.IsPS4HotspotRunning ();

			if (hotspotIsRunning)
				m_MessageText.SetNapText (m_Page == 0 ? "GEN_Hotspot_IsTurnedOn".NapLocalized() : "GEN_Hotspot_TurningHotspotOff".NapLocalized()); 
			else
				m_MessageText.SetNapText (m_Page == 0 ? "GEN_Hotspot_IsTurnedOff".NapLocalized() : "GEN_Hotspot_TurningHotspotOn".NapLocalized()); 
		}
	}
}
