using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class PsychoTests
    {
        [Fact]
        public void PsychoScoresTheDonutsOnTheLancesWhenTheDonutsHaveExploded()
        {
            string log = HostRun.Run("server --players 4 --seconds 320 --pack Psycho");

            // A round's points come when its explosive donuts have blown up: the donuts on each lance
            // (at most 5), the valuable one worth 3; of a round's 8 regular and 1 valuable donuts.
            string game = log.Substring(0, log.IndexOf("ScoringManager: results"));
            string[] rounds = game.Split("OnEnterIntroToRound").Skip(1).ToArray();
            Assert.Equal(2, rounds.Length);
            int total = 0;
            foreach (string round in rounds)
            {
                Assert.Contains("PSYCHO_Donut_Pickup", round);
                string scored = round.Substring(round.IndexOf("PSYCHO_Donut_Explosion"));
                int[] points = Regex.Matches(scored, @"ScoringManager: \w+ has (\d+) points in round").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(4, points.Length);
                Assert.All(points, p => Assert.InRange(p, 0, 7));
                Assert.InRange(points.Sum(), 0, 11);
                total += points.Sum();
            }
            Assert.True(total > 0);
            Assert.Contains("FlowManager: level Psycho complete", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
