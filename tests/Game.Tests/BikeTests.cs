using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class BikeTests
    {
        [Fact]
        public void BikeScoresTheRidersThatDidNotFallOffEachRound()
        {
            string log = HostRun.Run("server --players 4 --seconds 220 --pack Bike");

            // Each round ends on the track manager's reset to a spawn point; the riders still on the
            // bike then score, those that fell off in that round do not.
            string[] rounds = log.Split("BikeTrack: Reset track to spawn point");
            Assert.Equal(3, rounds.Length);
            for (int i = 0; i < 2; i++)
            {
                string[] fell = Regex.Matches(rounds[i], @"CHS_(\w+)_FallElimination").Select(m => m.Groups[1].Value).ToArray();
                string[] won = Regex.Matches(rounds[i + 1], @"Player won: (\w+)").Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(4, fell.Distinct().Count() + won.Length);
                Assert.Empty(fell.Intersect(won));
                Assert.Equal(won.Length, Regex.Matches(log, @"has 1 points in round " + (i + 1)).Count);
            }
            Assert.Contains("FlowManager: level Bike complete", log);
            Assert.Contains("FlowManager: loading level End", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
