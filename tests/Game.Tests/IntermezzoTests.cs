using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The intermezzos Pass, Prison and Secret and the secret mission: custom packs with intermezzos on, played from
    /// the start. An intermezzo follows each game but the last, in turn from a start the game draws (four intermezzos, three
    /// places): with four players Auction, Secret and Pass come, with three Pass, Prison and Auction.
    /// </summary>
    public class IntermezzoTests : IClassFixture<IntermezzoTests.PackRuns>
    {
        public class PackRuns
        {
            public readonly string Four;
            public readonly string Three;

            public PackRuns()
            {
                var three = Task.Run(() => HostRun.Run("server --players 3 --seconds 380 --pack Jog,Bike,Flap,Heavy --intermezzos On --port 0", 1800000));
                Four = HostRun.Run("server --players 4 --seconds 650 --pack Jog,Bike,Flap,Heavy --intermezzos On --port 0", 1800000);
                Three = three.Result;
            }
        }

        private readonly PackRuns m_Runs;

        public IntermezzoTests(PackRuns runs)
        {
            m_Runs = runs;
        }

        /// <summary>What the level logged, from its loading to its end, with no exception; the flow goes on (to the walk, or the end after the last game).</summary>
        private static string Level(string log, string name)
        {
            Match level = Regex.Match(log, @"FlowManager: loading level " + name + @"\b[\s\S]*?FlowManager: level " + name + @" complete[\s\S]*?FlowManager: loading level (Walk|End)");
            Assert.True(level.Success, name + " did not play to its end:\n" + log);
            Assert.DoesNotContain("[Exception]", level.Value);
            return level.Value;
        }

        [Fact]
        public void PassTheTwoPlayersHoldingABombWhenItExplodesLoseTheOthersScore()
        {
            string pass = Level(m_Runs.Four, "Pass");
            Assert.Equal(2, Regex.Matches(pass, @"Explode bomb - player: \d").Count);
            Match results = Regex.Match(pass, @"ScoringManager: results (.*); 2 winner\(s\) get 1 crown");
            Assert.Equal(2, Regex.Matches(results.Groups[1].Value, @"\w+ 1 points").Count);
        }

        [Fact]
        public void PrisonCrownsFollowWhoOfThePairLetGo()
        {
            string prison = Level(m_Runs.Three, "Prison");
            int letGo = Regex.Matches(prison, @"Player [\w-]+ button up\.").Count;
            Match results = Regex.Match(prison, @"ScoringManager: results .*; (\d) winner\(s\) get (\d) crown");
            // Both held: both share a crown; one let go: that one steals two; neither held: nobody gets any.
            Assert.Equal(new[] { "2 1", "1 2", "" }[letGo], results.Success ? results.Groups[1].Value + " " + results.Groups[2].Value : "");
            // The TV's messages name both players of the pair (the betrayal: who let go and who held on).
            Assert.DoesNotMatch(@"\[TV\] UIServerMessageWidget: .*\{\w+\}", prison);
        }

        [Fact]
        public void SecretTheFoxCallsAPlayerWhoPicksUpAndReadsTheMissionForTheNextGame()
        {
            string secret = Level(m_Runs.Four, "Secret");
            string guid = Regex.Match(secret, @"SecretMissionManager: ([\w-]+) has the secret mission \w+ in \w+").Groups[1].Value;
            Assert.Matches(@"Secret: " + guid + @" picked up the fox's call[\s\S]*Secret: " + guid + " read the secret mission", secret);
            Assert.DoesNotContain("ScoringManager: results", secret);
        }

        [Fact]
        public void TheMissionIsJudgedWhenItsGameEndsAndAnAccomplishedOneEarnsACrown()
        {
            string log = m_Runs.Four;
            Match mission = Regex.Match(log, @"SecretMissionManager: ([\w-]+) has the secret mission (\w+) in (\w+)(?: about ([\w-]+))?");
            string game = Level(log, mission.Groups[3].Value);
            Match judged = Regex.Match(game, @"SecretMissionManager: " + mission.Groups[1].Value + "'s secret mission " + mission.Groups[2].Value + " in \\w+ (accomplished|failed)");
            Assert.True(judged.Success, game);

            string name = Regex.Match(log, @"Player added: (\w+) \(guid " + mission.Groups[1].Value + ",").Groups[1].Value;
            int at = log.IndexOf(judged.Value);
            int before = Crowns(log.Substring(0, at).Split("ScoringManager: results").Last(), name);
            int after = Crowns(log.Substring(at).Split("ScoringManager: results")[1], name);
            int won = Regex.IsMatch(log, @"level " + mission.Groups[3].Value + " complete, winners: .*" + mission.Groups[1].Value) ? 1 : 0;
            Assert.Equal(before + won + (judged.Groups[1].Value == "accomplished" ? 1 : 0), after);
        }

        /// <summary>The player's crowns in a results line.</summary>
        private static int Crowns(string results, string name)
        {
            return int.Parse(Regex.Match(results, name + @" \d+ points, (\d+) crowns").Groups[1].Value);
        }
    }
}
