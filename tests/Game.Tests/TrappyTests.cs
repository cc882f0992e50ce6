using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Trappy: the mines hidden before the round, the blasts and the survivors, to the level's result.</summary>
    public class TrappyTests
    {
        [Fact]
        public void EveryPlayerHidesAMineAndTheBlastsAndTheFlagScore()
        {
            string log = HostRun.Run("server --players 4 --seconds 220 --pack Trappy --port 0");

            string placing = log.Substring(0, log.IndexOf("OnExitPlaceTrapsState - toState: ROUND"));
            Assert.Equal(4, Regex.Matches(placing, @"Place trap received from player (AI-\d)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count());
            string[] names = Regex.Matches(log, @"avatar widget for (\w+)").Cast<Match>().Take(4).Select(m => m.Groups[1].Value).ToArray();
            var points = new int[4];
            string game = log.Substring(0, log.IndexOf("ScoringManager: results"));
            foreach (Match blast in Regex.Matches(game, @"Player (\d) stepped on player (\d)'s mine.*\n(.*)"))
            {
                int owner = int.Parse(blast.Groups[2].Value);
                if (owner != int.Parse(blast.Groups[1].Value))
                {
                    points[owner]++;
                    Assert.StartsWith("[Log] [Game] ScoringManager: " + names[owner] + " has", blast.Groups[3].Value);
                }
            }
            // The flag holder at the time limit scores the balloon's points, unless it already won the round.
            foreach (Match flag in Regex.Matches(game, @"Player (\d) survived the round with the flag(?:\n.*){0,3}?\n.*ScoringManager: (\w+) has"))
            {
                int holder = int.Parse(flag.Groups[1].Value);
                points[holder] += flag.Groups[2].Value == names[holder] ? 5 : 0;
            }
            Assert.Contains("survived the round", log);
            string results = Regex.Match(log, @"ScoringManager: results (.*);").Groups[1].Value;
            Assert.Equal(points, Regex.Matches(results, @"(\d+) points").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
            Assert.Matches(@"FlowManager: level Trappy complete", log);
            // After the practice, each pass (two here) plays its rounds from 1 in order, each placing (P) its traps.
            string rounds = string.Concat(Regex.Matches(log, @"intro to round (\d+)|(OnEnterPlaceTrapsState - fromState: INTRO_TO_ROUND)|level Trappy complete").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? "P" : "|"));
            Assert.Matches(@"^(1P(2P(3P)?)?\|){2}", rounds);
            Assert.Contains("OnEnterIntroToRound - fromState: PRACTICE", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
