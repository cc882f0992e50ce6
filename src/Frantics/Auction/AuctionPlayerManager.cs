/*
 * Server-side auction player manager. It spawns players, adds pre-auction coins and pushes the
 * offered boosts to every client state. Each Auction_PlayerPlaceBidEvent is stored by player ID in
 * playersBid, which OnPlayersCreated sizes to the player count, and then triggers
 * CheckWinCondition. Winners are picked once every slot holds a bid, or once ForceEndAuction
 * allows empty slots. An Auction_GameplayResultEvent is then raised a single time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionPlayerManager : ServerPlayerManager, IAuctionSceneContextInjector
    {
        public AuctionSceneContext AuctionSceneContext { get; set; }

        [SerializeField] SpawnManager m_3PlayerSpawner;
        [SerializeField] SpawnManager m_4PlayerSpawner;

        /// <summary>
        /// One slot per player ID; a later bid from the same player replaces the earlier one until
        /// the auction finishes.
        /// </summary>
        Auction_PlayerPlaceBidEvent[] playersBid;

        /// <summary>
        /// Set when results are raised, so no later bid or forced end raises them again; reset in
        /// OnPlayersInitialized.
        /// </summary>
        bool m_AuctionFinished;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<Auction_PlayerPlaceBidEvent>(OnPlayerPutBid);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Auction_PlayerPlaceBidEvent>(OnPlayerPutBid);
        }

        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();
            m_AuctionFinished = false;
        }

        protected override Transform GetPlayerSpawnPoint(PlayerComponents.ServerPlayer player)
        {
            // Exactly four players use the 4-player spawner; any other count falls back to the
            // 3-player one.
            m_PlayerSpawnManager = PlayerCount == 4 ? m_4PlayerSpawner : m_3PlayerSpawner;
            return base.GetPlayerSpawnPoint(player);
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();
            playersBid = new Auction_PlayerPlaceBidEvent[PlayerCount];
            ForEach<AuctionPlayer>(
                p =>
                {
                    // Coins are added on top of what each player already holds.
                    p.PlayerData.CoinsCount += FranticsSettings.FlowConfig.CoinsGivenBeforeAuctions;
                });
        }

        void OnPlayerPutBid(Auction_PlayerPlaceBidEvent e)
        {
            D.GameLog("OnPlayerPutBid - player: " + e.PlayerId + ", amount: " + e.Amount + ", stand: " + e.Stand, null);
            playersBid[e.PlayerId] = e;
            CheckWinCondition();
        }

        /// <summary>
        /// Groups bids by stand, keeping for each stand the player indices tied at the highest
        /// amount. Example: P0 and P1 bid 5 on stand 1, P2 bids 3 on stand 0, and P3 picks stand
        /// -1. The map becomes {1:[0,1], 0:[2]}, P3 is skipped, and one of P0 and P1 is picked at
        /// random for stand 1.
        /// </summary>
        void CheckWinCondition(bool allowPlayersWithoutBid = false)
        {
            if (m_AuctionFinished)
                return;

            Dictionary<int, List<int>> standWithCountForBidders = new Dictionary<int, List<int>>();

            var allPlayerPlaceBids = true;
            for (int i = 0; i < playersBid.Length; i++)
            {
                // A missing bid either skips the player (forced end) or stops the scan, in which
                // case no result is raised.
                if (playersBid[i] == null)
                {
                    if (allowPlayersWithoutBid)
                        continue;
                    else
                    {
                        allPlayerPlaceBids = false;
                        break;
                    }
                    ;
                }

                if (playersBid[i].Stand == -1)
                    continue;

                if (standWithCountForBidders.ContainsKey(playersBid[i].Stand))
                {
                    // Index of the first current leader; every leader in the list shares its
                    // amount, so comparing with it is enough.
                    var checkingList = standWithCountForBidders[playersBid[i].Stand][0];

                    if (playersBid[i].Amount > playersBid[checkingList].Amount)
                    {
                        // A higher bid drops all previous leaders for this stand.
                        standWithCountForBidders[playersBid[i].Stand] = new List<int> { i };
                    }
                    else if (playersBid[i].Amount == playersBid[checkingList].Amount)
                    {
                        standWithCountForBidders[playersBid[i].Stand].Add(i);
                    }
                    else
                    {
                        continue;
                    }
                    ;
                }
                else
                {
                    standWithCountForBidders[playersBid[i].Stand] = new List<int> { i };
                }

            }

            if (allPlayerPlaceBids)
            {
                m_AuctionFinished = true;

                // Picks one tied leader per stand at random; a stand nobody bid on gets no winner,
                // and with no stand bids the arrays are empty.
                var playersWithStandWin = standWithCountForBidders.Values
                    .Select(p => p[UnityEngine.Random.Range(0, p.Count)]).ToList();

                var winnersBid = new List<int>(standWithCountForBidders.Count);
                var winnersStand = new List<int>(standWithCountForBidders.Count);

                // The three arrays are parallel: index i holds a winner, their bid and their
                // stand.
                for (int i = 0; i < playersWithStandWin.Count; i++)
                {
                    winnersBid.Add(playersBid[playersWithStandWin[i]].Amount);
                    winnersStand.Add(playersBid[playersWithStandWin[i]].Stand);
                }

                KNEvents.Instance.Raise(new Auction_GameplayResultEvent
                {
                    sender = gameObject,
                    PlayerWinnersIndex = playersWithStandWin.ToArray(),
                    WinnersBid = winnersBid.ToArray(),
                    WinnersStand = winnersStand.ToArray()
                });
            }
        }

        public void ForceEndAuction()
        {
            CheckWinCondition(true);
        }

        public void CatapultPlayer(int playerId, Transform target, float delay = 2f)
        {
            var player = ((AuctionPlayer) GetPlayerFromIndex(playerId));
            player.LosePaddle(delay);
            player.Catapult(target, delay);
        }

        public void BeginAuctions(List<BoostType> boosts)
        {
            ForAllClientStates<AuctionClientState>(s =>
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED,
                    GetPlayerFromGuid(s.PlayerGuid).AvatarInfo.AvatarID);

                // Formatting an enum with "D" gives its integer value, which is parsed as a byte,
                // so boost values outside 0 to 255 throw here.
                s.Boosts = boosts.Select(b => byte.Parse(b.ToString("D"))).ToArray();
                s.MoneyForBidding = GetDataForPlayer(s.PlayerGuid).CoinsCount;
                D.GameLog("BeginAuctions - player: " + GetPlayerFromGuid(s.PlayerGuid).PlayerID + ", coins: " + s.MoneyForBidding, null);
                s.UIState = AuctionUIClientStates.AUCTION;
            
            });
        }

        public void HidePlayers()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                ((AuctionPlayer) Players[i]).Hide();
            }
        }

        public virtual DisplayMode GetAvatarWidgetDisplayMode()
        {
            return DisplayMode.ScoreNumberSide;
        }

        public virtual Vector2 GetAvatarWidgetOffset()
        {
            return new Vector2(-120, 16);
        }

        public virtual Vector2 GetCoinsSpentWidgetOffset()
        {
            // With the defaults, (-120, 16) + (120, -22) gives (0, -6).
            return GetAvatarWidgetOffset() + new Vector2(120, -22);
        }
    }
}
