/*
 * Server UI for the chair mode. It resolves the scene context on Awake and pushes the current
 * round into the players' client state.
 */
using GalvoNor;
using Frantics.UI;
using Frantics.UIServer;

namespace Frantics.Chair
{
    public class ChairServerUI : UIServerGameSpecific, IChairSceneContextInjector
    {
        public ChairSceneContext ChairSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void SendMinimapToClient(string playerGuid)
        {
            // Only the current round number is copied into this player's client state.
            ChairPlayer chairPlayer = (ChairPlayer)ChairSceneContext.PlayerManager.GetPlayerFromGuid(playerGuid);
            chairPlayer.ClientState.CurrentRound = ChairSceneContext.GameState.CurrentRound;
        }

        public void SendMinimapToAllClients()
        {
            // Applies the same round update to each player in the manager.
            foreach (var player in ChairSceneContext.PlayerManager.Players)
            {
                var chairPlayer = (ChairPlayer)player;
                chairPlayer.ClientState.CurrentRound = ChairSceneContext.GameState.CurrentRound;
            }
        }
    }
}
