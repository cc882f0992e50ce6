using Frantics.Boosts;
using Frantics.UIClient;
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Final
{
	/// <summary>
	/// The phone's screens of the final's auction: the stands with the items on them and the coins to
	/// bid (pressing a stand places the bid on it), then the bid placed, then the item won or lost.
	/// </summary>
	public class FinalClientUI : UIClientGameSpecific
	{
		#region Fields

		[SerializeField] private GameObject m_AuctionPanel;
		[SerializeField] private Button[] m_StandButtons = new Button[0];
		[SerializeField] private Button m_LessButton;
		[SerializeField] private Button m_MoreButton;
		[SerializeField] private TMP_Text m_BidText;
		[SerializeField] private GameObject m_BidPlacedPanel;
		[SerializeField] private GameObject m_WinPanel;
		[SerializeField] private GameObject m_LosePanel;

		private int m_Bid;

		#endregion

		private FinalClientState FinalState
		{
			get { return (FinalClientState)m_ClientState; }
		}

		#region Lifecycle

		protected override void Awake()
		{
			base.Awake();

			CreateState(FinalUIClientStates.AUCTION, null, OnAuctionEnter, f => m_AuctionPanel.SetActive(false));
			CreateState(FinalUIClientStates.BID_ITEM, null, f => m_BidPlacedPanel.SetActive(true), f => m_BidPlacedPanel.SetActive(false));
			CreateState(FinalUIClientStates.WIN, null, f => m_WinPanel.SetActive(true), f => m_WinPanel.SetActive(false));
			CreateState(FinalUIClientStates.LOSE, null, f => m_LosePanel.SetActive(true), f => m_LosePanel.SetActive(false));

			for (int i = 0; i < m_StandButtons.Length; i++)
			{
				int stand = i;
				m_StandButtons[i].onClick.AddListener(() => PlaceBid(stand));
			}
			m_LessButton.onClick.AddListener(() => ChangeBid(-1));
			m_MoreButton.onClick.AddListener(() => ChangeBid(1));
		}

		#endregion

		#region Auction

		/// <summary>
		/// One stand button per item in the auction; the bid starts at all the coins the player has.
		/// </summary>
		private void OnAuctionEnter(FSMState fromState)
		{
			byte[] boosts = FinalState.Boosts ?? new byte[0];
			for (int i = 0; i < m_StandButtons.Length; i++)
			{
				m_StandButtons[i].gameObject.SetActive(i < boosts.Length);
				if (i < boosts.Length)
				{
					m_StandButtons[i].GetComponentInChildren<TMP_Text>(true).text = ((BoostType)boosts[i]).ToString();
				}
			}

			m_Bid = FinalState.MoneyForBidding;
			UpdateBidText();
			m_AuctionPanel.SetActive(true);
		}

		private void ChangeBid(int change)
		{
			m_Bid = Mathf.Clamp(m_Bid + change, 0, FinalState.MoneyForBidding);
			UpdateBidText();
		}

		private void UpdateBidText()
		{
			m_BidText.text = m_Bid + " / " + FinalState.MoneyForBidding;
		}

		private void PlaceBid(int stand)
		{
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
			KNEvents.Instance.Raise(new FinalEvent_OnPlaceBidEvent { bidValue = m_Bid, stand = stand });
		}

		#endregion
	}
}
