/*
 * Runs a four-player Heavy game in the host and checks from its log how hearts move between
 * players. The log before the results is cut into rounds, and each player's score lines in a round
 * are read in order: the first must be 3, each later one must differ from the previous by exactly
 * one, and each rise is counted as a gain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class HeavyTests
    {
        [Fact]
        public void HeavyMovesTheHeartsByTheGoalsScoredAgainstTheZones()
        {
            string log = HostRun.Run("server --players 4 --seconds 215 --pack Heavy");

            // Each player starts a round on 3 hearts; a ball entering a zone's goal costs its owner one
            // and gives one to the player who last touched it (who grins), never to the owner itself.
            string game = log.Substring(0, log.IndexOf("ScoringManager: results"));
            // Skip(1) drops the text before the first round's intro.
            string[] rounds = game.Split("OnEnterIntroToRound").Skip(1).ToArray();
            Assert.Equal(2, rounds.Length);
            int moves = 0;
            foreach (string round in rounds)
            {
                var hearts = new Dictionary<string, int>();
                int gains = 0;
                foreach (Match line in Regex.Matches(round, @"ScoringManager: (\w+) has (\d+) points in round"))
                {
                    int points = int.Parse(line.Groups[2].Value);
                    // With no earlier value for this player in the round, the line holds its
                    // starting hearts.
                    if (hearts.TryGetValue(line.Groups[1].Value, out int before))
                    {
                        Assert.Equal(1, System.Math.Abs(points - before));
                        gains += points > before ? 1 : 0;
                        moves++;
                    }
                    else
                    {
                        Assert.Equal(3, points);
                    }
                    hearts[line.Groups[1].Value] = points;
                }
                // Two rises in a round need exactly two grin sounds logged in it.
                Assert.Equal(Regex.Matches(round, @"CHS_\w+_EvilGrin").Count, gains);
            }
            // Without at least one heart moving, the checks in the rounds would pass with no goal
            // scored.
            Assert.True(moves > 0);
            Assert.Contains("FlowManager: level Heavy complete", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
