/*
 * Computer-controlled auction bidder. On initialization it injects the scene context, registers a
 * coroutine state for the AUCTION client state and starts listening for state-update events.
 * Updates addressed to its own player GUID go to SetClientState, and entering the auction state
 * waits three seconds before raising a random bid event.
 */
using System.Collections;
using UnityEngine;
using GalvoNor;
using GalvoNor.AI;
using Frantics.MiteMex;

namespace Frantics.Auction
{
    public class AuctionAI : BaseAI, IAuctionSceneContextInjector
    {
        public AuctionSceneContext AuctionSceneContext { get; set; }

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);
            CreateCoroutineState(AuctionUIClientStates.AUCTION, null, OnEnterAuctionState, null);
            KNEvents.Instance.AddListener<AuctionStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        private void OnClientStateUpdated(AuctionStateUpdateMessageEvent e)
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so the
            // handler unsubscribes itself the first time an event arrives after destruction.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<AuctionStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            if (Player.Guid != e.PlayerGuid) return;

            SetClientState(e.Message);
        }

        private IEnumerator OnEnterAuctionState(FSMState fromState)
        {
            yield return new WaitForSeconds(3f);

            var auctionState = (AuctionClientState)m_ClientState;

            // Integer Random.Range excludes its maximum, so the +1 allows bidding the whole
            // balance: with 5 coins the bid is 0 to 5. The stand is drawn from 0 to 2 in the same
            // way.
            var coinsAmount = Random.Range(0, auctionState.CoinsCount + 1);

            KNEvents.Instance.Raise(new BidMessageEvent
            {
                PlayerGuid = Player.Guid,
                Message = new BidMessage
                {
                    BidValue = coinsAmount,
                    SelectedStand = Random.Range(0, 3)
                },
            });
        }
    }
}
