using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Hot: the assembly turns and the races, from the start to the level's result.</summary>
    public class HotTests
    {
        [Fact]
        public void EachRacesFinishingOrderScoresAndTheLevelEnds()
        {
            string log = HostRun.Run("server --players 4 --seconds 450 --pack Hot");

            // The level's races (End plays the pack again after it).
            string[] races = Regex.Split(log.Split("FlowManager: level Hot complete")[0], @"Race \d started").Skip(1).ToArray();
            Assert.Equal(2, races.Length);
            foreach (string race in races)
            {
                // The finishers' places run 1, 2, 3...; whoever is still on the track when its time is up did not finish.
                int[] places = Regex.Matches(race, @"finished the race in place (\d)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(Enumerable.Range(1, places.Length), places);
                Assert.Equal(4, places.Length + Regex.Matches(race, "did not finish the race").Count);
            }
            Match[] finishes = Regex.Matches(log, @"finished the race in place (\d): (\d+) points").Cast<Match>().ToArray();
            // A place scores the players behind it, doubled under the pointy hat.
            Assert.All(finishes, m => Assert.Contains(int.Parse(m.Groups[2].Value), new[] { 1, 2 }.Select(x => (4 - int.Parse(m.Groups[1].Value)) * x)));
            Assert.Matches(@"FlowManager: level Hot complete, winners: AI-\d", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
