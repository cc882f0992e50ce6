using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class FlapTests
    {
        [Fact]
        public void FlapScoresTheLivesLeftEachRound()
        {
            string log = HostRun.Run("server --players 4 --seconds 300 --pack Flap");

            // Each round every player scores once: the lives left when it lands on the finish, or
            // those left after the countdown's penalty.
            for (int round = 1; round <= 2; round++)
            {
                MatchCollection scores = Regex.Matches(log, @"ScoringManager: \w+ has ([0-3]) points in round " + round + ",");
                Assert.Equal(4, scores.Count);
            }
            Assert.Contains("FlowManager: level Flap complete", log);
            Assert.Contains("FlowManager: loading level End", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
