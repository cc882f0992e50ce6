using Frantics.Core;
using Frantics.Networking;
using LansaRex.Trophies;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's trophies, into the console's trophy service.</summary>
    public class TrophyTests
    {
        [Fact]
        public void AGameTrophyIsUnlockedOnlyWithAPhonesPlayerInTheGame()
        {
            // The console build awards the game's trophies, but only to a game with a player on a phone
            // (not all AI).
            TvBoot.Start(players: 2);
            TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.FLAP_ROOKIE);
            Assert.False(TrophyManager.Instance.IsUnlocked(TrophiesType.FLAP_ROOKIE));

            var phone = new NetworkClient();
            try
            {
                phone.Connect("127.0.0.1", NetworkServer.listenPort);
                phone.Send(MyNetworkManager.PLAYER_DATA_MSG, NetworkTests.Join(NetworkVersioning.V1));
                TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.FLAP_ROOKIE);
                Assert.True(TrophyManager.Instance.IsUnlocked(TrophiesType.FLAP_ROOKIE));
            }
            finally
            {
                phone.Shutdown();
            }
        }
    }
}
