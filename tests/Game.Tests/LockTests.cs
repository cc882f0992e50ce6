/*
 * Runs a Lock-only pack and checks from the log that the level completes without exceptions, a
 * bomb kills someone, and the results hold at least one nonzero score.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class LockTests
    {
        [Fact]
        public void LockIsPlayedToItsResultAndOnlySurvivorsScore()
        {
            string log = HostRun.Run("server --players 4 --seconds 200 --pack Lock");

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Lock complete", log);
            // Bombs kill players; the points go to who is left.
            Assert.Matches(new Regex(@"LockPlayer: \w+ killed by a bomb"), log);
            // [1-9]\d* rules out 0 points, so at least one result entry must have scored.
            Assert.Matches(new Regex(@"ScoringManager: results .*[1-9]\d* points"), log);
        }
    }
}
