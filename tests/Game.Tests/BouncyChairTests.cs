using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Bouncy and Chair played from the start by AI players to their results.</summary>
    public class BouncyChairTests
    {
        [Fact]
        public void BouncyRoundsGoToTheLastPlayerOnTheStage()
        {
            string log = HostRun.Run("server --players 4 --seconds 300 --pack Bouncy");

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Bouncy complete, winners: AI-", log);
            // A round ended on the stage gives its last player (none when the last ones fall together), and nobody else, a point.
            string[] rounds = Regex.Split(log, "OnGameUpdate roundEnded! - roundWinners: ").Skip(1).ToArray();
            Assert.NotEmpty(rounds);
            foreach (string round in rounds)
            {
                var points = Regex.Matches(round, @"ScoringManager: \w+ has (\d) points in round").Take(4).Select(m => m.Groups[1].Value);
                Assert.Equal(char.IsDigit(round[0]) ? "0001" : "0000", string.Concat(points.OrderBy(p => p)));
            }
        }

        [Fact]
        public void ChairPlayersScoreTheGoalZonesTheirChairsRestIn()
        {
            string log = HostRun.Run("server --players 4 --seconds 420 --pack Chair", 240000);

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Chair complete", log);
            var points = Regex.Matches(log, @"ScoringManager: \w+ has (\d+) points in round (\d)").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.Contains(points, p => p > 0);
            Assert.All(points, p => Assert.InRange(p, 0, 3));
        }

        [Fact]
        public void ChairEndsTheTurnOfAChairRestingOnAnotherInAPack()
        {
            // In this pack a sprung chair lands on another and is launched from there; its turn must end.
            string log = HostRun.Run("server --players 4 --seconds 1100 --pack Jog,Ice,Kings,Chair", 240000);

            Assert.Contains("FlowManager: level Chair complete", log);
        }
    }
}
