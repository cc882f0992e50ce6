/*
 * Runs single-game packs of Ice and Chu on the host and checks each round's scoring lines against
 * the game's own log lines. In Ice, each player left on the mountain gets 1 point. In Chu, the
 * safe landers score 4, 3, 2 and 1 in landing order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The minigames Ice and Chu played from the start to their results.</summary>
    public class IceChuTests
    {
        [Fact]
        public void IceRoundsScoreOnePointForEachPlayerStillOnTheMountain()
        {
            string log = HostRun.Run("server --players 4 --seconds 230 --pack Ice");

            Assert.Contains("FlowManager: level Ice complete", log);
            Assert.DoesNotContain("[Exception]", log);
            MatchCollection rounds = Regex.Matches(log, @"Ice: round (\d+) over \(.*\), on the mountain: (.*)");
            // Exactly two rounds, numbered 1 and 2, must be logged.
            Assert.Equal(new[] { "1", "2" }, rounds.Select(r => r.Groups[1].Value));
            foreach (Match round in rounds)
            {
                string number = round.Groups[1].Value;
                string[] scorers = Regex.Matches(log, @"ScoringManager: (\w+) has 1 points in round " + number + ",").Select(m => m.Groups[1].Value).ToArray();
                // "nobody" means no survivors and gives an empty list; otherwise the names are
                // split on ", ". Both lists are sorted, so order doesn't matter.
                string[] left = round.Groups[2].Value.Trim() == "nobody" ? new string[0] : round.Groups[2].Value.Trim().Split(", ");
                Assert.Equal(left.OrderBy(n => n), scorers.OrderBy(n => n));
            }
        }

        [Fact]
        public void ChuSafeLandersScoreByTheirLandingOrder()
        {
            string log = HostRun.Run("server --players 4 --seconds 300 --pack Chu");

            Assert.Contains("FlowManager: level Chu complete", log);
            Assert.DoesNotContain("[Exception]", log);
            // The level's rounds (End plays the pack again after it).
            string level = log.Split("FlowManager: level Chu complete")[0];
            // Pairs each "landed safely" line with the first scoring line after it. The lines in
            // between may not hold another "Chu: " event, so the lander and the scorer come from
            // adjacent events.
            var scores = Regex.Matches(level, @"Chu: (\w+) landed safely[^\n]*\n(?:(?!.*Chu: )[^\n]*\n)*?[^\n]*ScoringManager: (\w+) has (\d+) points in round (\d+),")
                .Select(m => (Lander: m.Groups[1].Value, Scorer: m.Groups[2].Value, Points: int.Parse(m.Groups[3].Value), Round: m.Groups[4].Value)).ToList();
            Assert.Equal(new[] { "1", "2" }, scores.Select(s => s.Round).Distinct());
            Assert.All(scores, s => Assert.Equal(s.Lander, s.Scorer));
            foreach (var round in scores.GroupBy(s => s.Round))
            {
                // A round's points must be 4, 3, 2, 1 cut to the number of landers; with three
                // landers that is 4, 3, 2.
                Assert.Equal(new[] { 4, 3, 2, 1 }.Take(round.Count()), round.Select(s => s.Points));
            }
        }
    }
}
