/*
 * Runs a 210-second host session of the pack Jog and reads its log. The results line gives each
 * player's crowns, and the End level's line must name exactly the players with the most crowns.
 * After that line the game must restart itself with the same pack.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The session's end.</summary>
    public class EndTests
    {
        [Fact]
        public void ASessionEndsInEndNamingThePlayersWithTheMostCrownsAndTheAiPlaysThePackAgain()
        {
            string log = HostRun.Run("server --players 4 --seconds 210 --pack Jog");

            string results = Regex.Match(log, @"ScoringManager: results (.*);").Groups[1].Value;
            // Each entry reads "name N points, C crowns", so the dictionary maps each name to its
            // crowns; a repeated name would make ToDictionary throw.
            var crowns = Regex.Matches(results, @"(\w+) \d+ points, (\d+) crowns").ToDictionary(m => m.Groups[1].Value, m => int.Parse(m.Groups[2].Value));
            int most = crowns.Values.Max();
            int end = log.IndexOf("FlowManager: loading level End");
            Match winners = Regex.Match(log.Substring(end), @"ScoringManager: end of the game: (.*)");
            Assert.True(end > 0 && winners.Success, log);
            Assert.Equal(4, crowns.Count);
            // A player must appear in the winners text exactly when its crowns equal the maximum,
            // so a tie must name every tied player.
            Assert.All(crowns, player => Assert.Equal(player.Value == most, winners.Groups[1].Value.Contains(player.Key)));

            // winners.Index counts from the substring starting at end, so adding end gives the
            // absolute offset where the search for the restart begins.
            string after = log.Substring(end + winners.Index);
            Assert.Matches(@"FlowManager: restarting the game \(automatic\)[\s\S]*FlowManager: starting session .*: Jog", after);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
