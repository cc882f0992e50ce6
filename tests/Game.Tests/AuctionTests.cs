/*
 * One server run, started lazily on first use and shared by all three tests, yields the log they
 * check. Each test cuts the log into sections at "FlowManager: loading level" lines and reads
 * bids, wins, coins, boosts and crowns from it with regular expressions. If a marker is missing,
 * IndexOf gives -1 and Substring throws, so the test fails.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The auction between games and the boosts it sells.</summary>
    public class AuctionTests
    {
        /// <summary>
        /// A custom pack (intermezzos after every second game) whose intermezzo after Ice is the auction; Kings follows it. It ends
        /// with the crown auction, then End.
        /// </summary>
        private static readonly Lazy<string> s_Log = new Lazy<string>(() => HostRun.Run("server --players 4 --seconds 1100 --pack Jog,Ice,Kings,Bouncy --final CrownAuction"));

        [Fact]
        public void TheHighestBidOnAStandWinsItsItemAndPaysTheBid()
        {
            string log = s_Log.Value;
            // The auction section runs from loading Auction up to loading Kings.
            string auction = log.Substring(log.IndexOf("FlowManager: loading level Auction"), log.IndexOf("FlowManager: loading level Kings") - log.IndexOf("FlowManager: loading level Auction"));
            // Grouping by player and keeping each group's last match leaves one bid per player,
            // the final one.
            var bids = Regex.Matches(auction, @"OnPlayerPutBid - player: (\d), amount: (\d+), stand: (\d)")
                .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => g.Last());
            var wins = Regex.Matches(auction, @"DelayResult - player: (\d) wins stand (\d) \((\w+)\) for (\d+), coins left: (\d+)");

            Assert.DoesNotContain("[Exception]", log);
            // Each of the four players must have bid at least once.
            Assert.Equal(4, bids.Count);
            Assert.NotEmpty(wins);
            foreach (Match win in wins)
            {
                Match bid = bids[win.Groups[1].Value];
                int amount = int.Parse(bid.Groups[2].Value);
                // A win must be on the stand of the winner's final bid, at that bid's amount, and
                // that bid must be the highest final bid on the stand.
                Assert.Equal(win.Groups[2].Value, bid.Groups[3].Value);
                Assert.Equal(amount, int.Parse(win.Groups[4].Value));
                Assert.Equal(bids.Values.Where(b => b.Groups[3].Value == win.Groups[2].Value).Max(b => int.Parse(b.Groups[2].Value)), amount);
                // Each player came with the coins given before the auction (5) and the coins it picked up in the games before.
                Assert.Equal(int.Parse(Regex.Match(auction, @"BeginAuctions - player: " + win.Groups[1].Value + @", coins: (\d+)").Groups[1].Value) - amount,
                    int.Parse(win.Groups[5].Value));
            }
        }

        [Fact]
        public void ABoostWonInTheAuctionIsWornInTheNextGame()
        {
            string log = s_Log.Value;
            // Items won anywhere before Kings, compared as a sorted multiset with the boosts
            // attached from Kings on: winning Speed and Jump needs exactly one Jump and one Speed
            // worn.
            var items = Regex.Matches(log.Substring(0, log.IndexOf("FlowManager: loading level Kings")), @"DelayResult - player: \d wins stand \d \((\w+)\)").Select(m => m.Groups[1].Value).ToList();
            string kings = log.Substring(log.IndexOf("FlowManager: loading level Kings"));
            var worn = Regex.Matches(kings, @"AttachToPlayer boost: (\w+)BoostItem").Select(m => m.Groups[1].Value).ToList();

            Assert.NotEmpty(items);
            Assert.Equal(items.OrderBy(i => i), worn.OrderBy(i => i));
        }

        [Fact]
        public void TheCrownAuctionGivesItsCrownsBeforeTheEndNamesThePlayersWithTheMost()
        {
            string log = s_Log.Value;
            string bc = log.Substring(log.IndexOf("FlowManager: loading level AuctionBC"));
            // The crowns after the last game, in the players' order, and those each player won in the crown auction.
            var crowns = Regex.Matches(log.Substring(0, log.IndexOf("FlowManager: loading level AuctionBC")), @"(\w+) \d+ points, (\d+) crowns").Reverse().Take(4).Reverse()
                .Select(m => (Name: m.Groups[1].Value, Crowns: int.Parse(m.Groups[2].Value))).ToList();
            var won = Regex.Matches(bc, @"DelayResult - player: (\d) wins stand \d \((\w+)\)").ToList();
            foreach (Match win in won)
            {
                int i = int.Parse(win.Groups[1].Value);
                // DoubleCrown adds two crowns, any other item one: with crowns 1,2,0,1 and player
                // 0 winning DoubleCrown, the counts become 3,2,0,1.
                crowns[i] = (crowns[i].Name, crowns[i].Crowns + (win.Groups[2].Value == "DoubleCrown" ? 2 : 1));
            }
            string winners = Regex.Match(bc, @"ScoringManager: end of the game: (.*)").Groups[1].Value;

            Assert.NotEmpty(won);
            Assert.All(won, w => Assert.Contains(w.Groups[2].Value, new[] { "Crown", "DoubleCrown" }));
            Assert.NotEmpty(winners);
            // A player's name must appear among the winners exactly when their crowns equal the
            // maximum.
            Assert.All(crowns, p => Assert.Equal(p.Crowns == crowns.Max(c => c.Crowns), winners.Contains(p.Name)));
        }
    }
}
