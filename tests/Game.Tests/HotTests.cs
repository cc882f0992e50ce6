using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Hot (issue 20): the assembly turns and the races, from the start to the level's result.</summary>
    public class HotTests
    {
        [Fact]
        public void EachRacesFinishingOrderScoresAndTheLevelEnds()
        {
            string log = HostRun.Run("server --players 4 --seconds 450 --pack Hot");

            // Each of the two races' finishers take the places from 1 on; one still racing when its time is up did not finish.
            Match[] finishes = Regex.Matches(log, @"finished the race in place (\d): (\d+) points").Cast<Match>().ToArray();
            Assert.Equal(2, finishes.Count(m => m.Groups[1].Value == "1"));
            Assert.Equal(8, finishes.Length + Regex.Matches(log, "did not finish the race").Count);
            // A place scores the players behind it, doubled under the pointy hat.
            Assert.All(finishes, m => Assert.Contains(int.Parse(m.Groups[2].Value), new[] { 1, 2 }.Select(x => (4 - int.Parse(m.Groups[1].Value)) * x)));
            Assert.Matches(@"FlowManager: level Hot complete, winners: AI-\d", log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
