using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class HeavyTests
    {
        [Fact]
        public void HeavyIsPlayedToItsResultAndGoalsMoveTheHearts()
        {
            string log = HostRun.Run("server --players 4 --seconds 215 --pack Heavy");

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Heavy complete", log);
            // Each player starts a round on 3 hearts; only goals (against a zone, for its scorer) change them.
            var points = Regex.Matches(log, @"ScoringManager: \w+ has (\d+) points in round").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Contains(points, p => p != 3);
        }
    }
}
