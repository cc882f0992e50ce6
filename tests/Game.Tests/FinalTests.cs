/*
 * Runs a long host session of a four-game pack with the final on and intermezzos off. It checks
 * the level list, then cuts out the Final level's part of the log: every player bids, the fight
 * runs down to one player, and End celebrates that winner.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The final level.</summary>
    public class FinalTests
    {
        [Fact]
        public void ACustomPackWithTheFinalOnPlaysItsAuctionAndFightToTheLastPlayerStandingThenEnd()
        {
            string log = HostRun.Run("server --players 4 --port 0 --seconds 900 --pack Jog,Bike,Flap,Heavy --final On --intermezzos Off", 600000);

            // With intermezzos off, each game plays as a tutorial after a Walk, and Final comes
            // last before End.
            Assert.Contains("FlowManager: levels Walk, Jog (tutorial), Walk, Bike (tutorial), Walk, Flap (tutorial), Walk, Heavy (tutorial), Walk, Final, End", log);
            int start = log.IndexOf("FlowManager: loading level Final");
            int end = log.IndexOf("FlowManager: loading level End");
            Assert.True(start > 0 && end > start, log);
            // The slice runs from loading Final up to loading End, so the matches below see only
            // the final.
            string final = log.Substring(start, end - start);

            Assert.Equal(4, Regex.Matches(final, @"FinalPlayerManager: \w+ bids 5 on stand [0-3]").Count);
            string winner = Regex.Match(final, @"FinalGameState: (\w+) wins the final").Groups[1].Value;
            string fight = Regex.Match(final, @"OnMainGameEnter[\s\S]*wins the final").Value;
            // Lists the distinct players who died from FREE_MOVING between the fight's start and
            // the win line. With four players, all three players other than the winner must be
            // among them.
            var fell = Regex.Matches(fight, @"OnDeadEnter - fromState: FREE_MOVING, player: (\w+)").Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.NotEqual("", winner);
            Assert.Equal(3, fell.Count(name => name != winner));
            // End names and celebrates the final's winner, whoever has the most crowns.
            Assert.Contains("ScoringManager: end of the game: " + winner + " is the winner!", log.Substring(end));
            Assert.Contains("Play Audio CHS_" + winner.ToUpper() + "_EndgameCelebration", log.Substring(end));
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
