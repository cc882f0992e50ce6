using System;
using Frantics.Core;
using Frantics.Cust;
using Host;
using UnityEngine.Networking;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>Boots the TV program in this process, as `host server` does, and runs its first frame.</summary>
    public static class TvBoot
    {
        public static void Start(int players = 4, string pack = null)
        {
            // The TV takes phones of this process only: no port is opened, so a host running beside the tests does not clash.
            NetworkServer.dontListen = true;
            Engine.Reset();
            Program.Boot(HostOptions.Parse(pack == null ? new[] { "server", "--players", players.ToString() } : new[] { "server", "--players", players.ToString(), "--pack", pack }));
            Engine.Step();
        }

        /// <summary>Boots, then runs frames until the lobby (Cust) has opened; returns its scene context.</summary>
        public static CustSceneContext StartLobby(int players = 4)
        {
            Start(players);
            for (int frame = 0; frame < 60; frame++)
            {
                CustSceneContext lobby = SceneLoader.Instance.ActiveServerContext as CustSceneContext;
                if (lobby != null && lobby.CustGameState.IsInState(CustGameState.EGameState.Lobby))
                {
                    return lobby;
                }
                Engine.Step();
            }
            throw new InvalidOperationException("the lobby did not open");
        }
    }
}
