using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rocket: the gifting turns and the races up the shaft, from the start to the level's result.</summary>
    public class RocketTests
    {
        [Fact]
        public void EveryTurnGivesAPartAndTheFinishingOrderScores()
        {
            string log = HostRun.Run("server --players 4 --seconds 390 --pack Rocket");
            // The level's turns and races (End plays the pack again after it).
            string level = log.Split("FlowManager: level Rocket complete")[0];

            // Four turns a round over two rounds; the AI players let the action timeout choose.
            Assert.Equal(8, Regex.Matches(level, @"did not choose in time: the part goes to player \d").Count);
            string[] races = Regex.Split(level, @"Race \d started").Skip(1).ToArray();
            Assert.Equal(2, races.Length);
            var points = new int[4];
            foreach (string race in races)
            {
                Match[] finishes = Regex.Matches(race, @"Player (\d) reached the finish in place (\d): (\d+) points").Cast<Match>().ToArray();
                Assert.Equal(Enumerable.Range(1, finishes.Length), finishes.Select(m => int.Parse(m.Groups[2].Value)));
                Assert.NotEmpty(finishes);
                foreach (Match finish in finishes)
                {
                    points[int.Parse(finish.Groups[1].Value)] += int.Parse(finish.Groups[3].Value);
                }
            }
            string results = Regex.Match(level, @"ScoringManager: results (.*);").Groups[1].Value;
            Assert.Equal(points, Regex.Matches(results, @"(\d+) points").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
            Assert.Matches(@"FlowManager: level Rocket complete, winners: AI-\d", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
