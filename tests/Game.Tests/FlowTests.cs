/*
 * Checks the session's level order, restarting from the lobby, and how scoring turns round points
 * into crowns. Pack builds a selection from JSON, and Levels starts it in FlowManager and calls
 * GetNextLevel until it returns null, writing the level names as one space-separated line. The
 * scoring test feeds points with KNEvents.Instance.Raise, then reads each player's points and
 * crowns and asks the scoring manager for its winners.
 */
using System.Collections.Generic;
using System.Linq;
using Frantics;
using Frantics.Core;
using Frantics.Cust;
using Frantics.PlayerComponents;
using GalvoNor;
using Xunit;
using static Frantics.GameSelection;

namespace Game.Tests
{
    /// <summary>The session's level list and the scoring.</summary>
    public class FlowTests
    {
        [Fact]
        public void APacksLevelsAreTheWalkBeforeEachGameWithIntermezzosAndFinalPerItsModes()
        {
            TvBoot.Start();

            // With intermezzos On, an intermezzo wrapped in Walks follows every game but the last,
            // and Final On puts Final before End.
            Assert.Equal("Walk Jog Walk I Walk Ice Walk I Walk Bouncy Walk Final End",
                Levels(Pack(IntermezzosMode.On, FinalGameMode.On, "Jog", "Ice", "Bouncy")));
            // Auto gives one intermezzo here, after Ice, the second of four games, and
            // CrownAuction ends the pack with the level AuctionBC.
            Assert.Equal("Walk Jog Walk Ice Walk I Walk Bouncy Walk Chair Walk AuctionBC End",
                Levels(Pack(IntermezzosMode.Auto, FinalGameMode.CrownAuction, "Jog", "Ice", "Bouncy", "Chair")));
            // With both Off the list is just the games with Walks between them, then End.
            Assert.Equal("Walk Jog Walk Ice End", Levels(Pack(IntermezzosMode.Off, FinalGameMode.Off, "Jog", "Ice")));

            GameSelection debug = Pack(IntermezzosMode.On, FinalGameMode.On, "Jog");
            // In a debug session GetNextLevel returns null at once, so only the active Walk is
            // listed.
            debug.Mode = GameMode.DEBUG_SESSION;
            Assert.Equal("Walk", Levels(debug));
        }

        [Fact]
        public void RestartingFromTheLobbyOpensANewLobby()
        {
            CustSceneContext first = TvBoot.StartLobby();

            FlowManager.Instance.RestartGame(false);
            // Three seconds of frames let the scene load finish before the new lobby context is
            // read.
            UnityEngine.StandIn.Engine.RunSeconds(3f);

            var lobby = SceneLoader.Instance.ActiveServerContext as CustSceneContext;
            // The old lobby must compare equal to null, meaning it no longer counts as live after
            // the restart.
            Assert.True(first == null);
            Assert.True(lobby.CustGameState.IsInState(CustGameState.EGameState.Lobby));
        }

        [Fact]
        public void PointsGiveCrownsToTheLevelsLeadersAndATieSharesThem()
        {
            CustPlayerManager players = TvBoot.StartLobby().CustPlayerManager;
            PlayerData[] data = Enumerable.Range(0, 4).Select(i => players.GetPlayerFromIndex(i).PlayerData).ToArray();

            // Before any points are raised, round 1 has no results.
            Assert.Empty(ScoringManager.Instance.ComputeResults(1));

            Gain(0, 3, 1);
            Gain(1, 4, 1);
            Gain(0, 2, 2);
            Gain(1, 1, 2);
            Gain(2, 9, 2);
            // OverridePoints replaces player 2's 9 round-2 points with 4 instead of adding them.
            // The totals come to 3+2=5, 4+1=5, 4 and 0.
            KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent { PlayerIndex = 2, Addition = 4, RoundNumber = 2, OverridePoints = true });

            Assert.Equal(new[] { 5, 5, 4, 0 }, data.Select(p => p.PointsCount));
            // In round 2 player 2 leads with 4, against 2 for player 0 and 1 for player 1.
            Assert.Equal(new[] { data[2] }, ScoringManager.Instance.GetRoundWiners(2));
            // The overall leaders are players 0 and 1, tied on 5. The next assert shows each
            // getting 2 crowns, while player 2, the round's winner, gets none.
            Assert.Equal(new[] { data[0].Guid, data[1].Guid }, ScoringManager.Instance.ComputeResults(2));
            Assert.Equal(new[] { 2, 2, 0, 0 }, data.Select(p => p.CrownsCount));
            Assert.Equal(new[] { data[0].Guid, data[1].Guid }, ScoringManager.Instance.GetEndGameWinners(data.ToList()));
        }

        private static void Gain(int playerIndex, int points, int round)
        {
            // Each call adds points for one player in one round by raising the gain event on the
            // shared bus.
            KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent { PlayerIndex = playerIndex, Addition = points, RoundNumber = round });
        }

        private static GameSelection Pack(IntermezzosMode intermezzos, FinalGameMode final, params string[] games)
        {
            // The JSON helper holds Intermezzos as an int, so the enum is cast; the title is
            // fixed.
            return FromJson(new GameSelectionJSONHelper { Title = "Test", Intermezzos = (int)intermezzos, FinalMode = final, Games = games.ToList() });
        }

        /// <summary>Starts a session of the pack and walks its levels; "I" stands for any selectable intermezzo.</summary>
        private static string Levels(GameSelection pack)
        {
            // The selectable intermezzo names are read before the session starts, so that any of
            // them maps to "I" and the line doesn't depend on which one is picked.
            List<string> intermezzos = FranticsSettings.FlowConfig.GetSelectableIntermezzos(false);
            FlowManager.Instance.StartSession(pack);
            // After StartSession the active game is the first level, and each GetNextLevel call
            // yields the next one.
            var levels = new List<string> { FlowManager.Instance.GetActiveGame().levelName };
            for (MinigameConfig next = FlowManager.Instance.GetNextLevel(); next != null; next = FlowManager.Instance.GetNextLevel())
            {
                levels.Add(intermezzos.Contains(next.LevelName) ? "I" : next.LevelName);
            }
            return string.Join(" ", levels);
        }
    }
}
