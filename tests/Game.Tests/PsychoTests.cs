using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class PsychoTests
    {
        [Fact]
        public void PsychoIsPlayedToItsResultAndTheDonutsOnTheLancesScore()
        {
            string log = HostRun.Run("server --players 4 --seconds 270 --pack Psycho");

            Assert.DoesNotContain("[Exception]", log);
            Assert.Contains("FlowManager: level Psycho complete", log);
            // Points come only from the donuts on a lance when the round's donuts have exploded.
            Assert.Contains("PSYCHO_Donut_Pickup", log);
            var results = Regex.Match(log, @"ScoringManager: results (.*);").Groups[1].Value;
            Assert.Contains(Regex.Matches(results, @"(\d+) points").Select(m => int.Parse(m.Groups[1].Value)), p => p > 0);
        }
    }
}
