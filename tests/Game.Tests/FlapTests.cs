using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class FlapTests
    {
        [Fact]
        public void FlapScoresTheLivesLeftEachRound()
        {
            string log = HostRun.Run("server --players 4 --seconds 360 --pack Flap");

            // A round scores each player that finishes (or outlasts the countdown) its lives left
            // of three, one fewer for each of its deaths (those of the countdown's penalty aside);
            // a player dead three times is out and scores nothing.
            string game = log.Substring(0, log.IndexOf("ScoringManager: results"));
            string[] rounds = game.Split("OnEnterIntroToRound").Skip(1).ToArray();
            Assert.Equal(2, rounds.Length);
            foreach (string round in rounds)
            {
                foreach (string animal in new[] { "Baboon", "Chicken", "Cow", "Elephant" })
                {
                    int deaths = Regex.Matches(round, "CHS_" + animal.ToUpperInvariant() + "_ExplodedElimination").Count;
                    Match score = Regex.Match(round, "ScoringManager: " + animal + @" has (\d) points in round");
                    if (score.Success)
                    {
                        Assert.InRange(int.Parse(score.Groups[1].Value), 1, 3 - deaths);
                    }
                    else
                    {
                        Assert.Equal(3, deaths);
                    }
                }
            }
            Assert.Contains("FlowManager: level Flap complete", log);
            Assert.Contains("FlowManager: loading level End", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
