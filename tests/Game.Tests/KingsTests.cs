using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class KingsTests
    {
        [Fact]
        public void KingsIsPlayedToItsResultAndThePlayersOnTheHillScore()
        {
            string log = HostRun.Run("server --players 4 --seconds 270 --pack Kings");

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Kings complete", log);
            // Points come only from the hill: when its meter fills, or for those on it when the round's time is up.
            Assert.Contains("KINGS_Cannon_Shot", log);
            Assert.Contains("KingsWinMeter: full, the hill held by 2 players", log);
            var results = Regex.Match(log, @"ScoringManager: results (.*);").Groups[1].Value;
            Assert.Contains(Regex.Matches(results, @"(\d+) points").Select(m => int.Parse(m.Groups[1].Value)), p => p > 0);
        }
    }
}
