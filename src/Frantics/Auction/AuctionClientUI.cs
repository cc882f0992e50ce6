using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.UIClient;
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Auction
{
    /// <summary>
    /// The phone's auction screen: one button per item on offer (from the client state's boosts), the
    /// coins the player can bid and a bid amount raised and lowered by its buttons; clicking an item
    /// places the bid on it (AuctionEvent_OnPlaceBidEvent).
    /// </summary>
    public class AuctionClientUI : UIClientGameSpecific, IAuctionClientSceneContextInjector
    {
        #region Private And Protected Members

        [SerializeField] private GameObject m_AuctionPanel = null;
        [SerializeField] private AuctionButton m_ItemButtonPrefab = null;
        [SerializeField] private Transform m_ItemButtonsParent = null;
        [SerializeField] private TMP_Text m_CoinsText = null;
        [SerializeField] private TMP_Text m_BidText = null;
        [SerializeField] private Button m_IncreaseBidButton = null;
        [SerializeField] private Button m_DecreaseBidButton = null;

        private List<AuctionButton> m_ItemButtons = new List<AuctionButton>();
        private int m_Bid;

        #endregion

        public AuctionClientSceneContext AuctionClientSceneContext { get; set; }

        private AuctionClientState AuctionState
        {
            get { return (AuctionClientState)m_ClientState; }
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            m_IncreaseBidButton.onClick.AddListener(() => ChangeBid(1));
            m_DecreaseBidButton.onClick.AddListener(() => ChangeBid(-1));
            m_AuctionPanel.SetActive(false);

            CreateState(AuctionUIClientStates.AUCTION, null, OnEnterAuctionState, OnExitAuctionState);
        }

        public override void SetClientState(BaseClientState clientState)
        {
            base.SetClientState(clientState);

            m_CoinsText.SetNapText(AuctionState.MoneyForBidding.ToString());
        }

        private void OnEnterAuctionState(FSMState fromState)
        {
            m_Bid = 0;
            m_BidText.SetNapText(m_Bid.ToString());

            // One button per item on offer, in stand order.
            for (int i = 0; i < AuctionState.Boosts.Length; i++)
            {
                AuctionButton button = Instantiate(m_ItemButtonPrefab, m_ItemButtonsParent);
                button.gameObject.SetActive(true);
                button.GetComponent<Button>().onClick.AddListener(button.OnClick);
                button.OnClicked += OnItemClicked;
                button.Init(i, (BoostType)AuctionState.Boosts[i]);
                m_ItemButtons.Add(button);
            }

            m_AuctionPanel.SetActive(true);
            AuctionClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.AUCTIONS);
        }

        private void OnExitAuctionState(FSMState toState)
        {
            foreach (AuctionButton button in m_ItemButtons)
            {
                Destroy(button.gameObject);
            }
            m_ItemButtons.Clear();

            m_AuctionPanel.SetActive(false);
            AuctionClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.DEFAULT);
        }

        /// <summary>
        /// The bid goes on the item clicked, which alone stays selected.
        /// </summary>
        private void OnItemClicked(AuctionButton clicked)
        {
            foreach (AuctionButton button in m_ItemButtons)
            {
                button.IsClicked = button == clicked;
            }

            KNEvents.Instance.Raise(new AuctionEvent_OnPlaceBidEvent { bidValue = m_Bid, stand = clicked.ItemIdx });
        }

        /// <summary>
        /// The bid stays between nothing and all the coins the player has.
        /// </summary>
        private void ChangeBid(int change)
        {
            m_Bid = Mathf.Clamp(m_Bid + change, 0, AuctionState.MoneyForBidding);
            m_BidText.SetNapText(m_Bid.ToString());
        }
    }
}
