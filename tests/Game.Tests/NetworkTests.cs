/*
 * Exercises the TV's networking in process. It covers dirty tracking of client states, phones
 * joining through NetworkClient connections to the booted server, refused phones, messages to AI
 * players arriving as events, and player ids after a phone leaves. Engine.Step advances frames
 * where a test needs the TV to progress, and Join builds the player-data message a phone sends.
 */
using System.Linq;
using Frantics;
using Frantics.Core;
using Frantics.Cust;
using Frantics.Networking;
using Frantics.PlayerComponents;
using Frantics.Secret;
using Frantics.Walk;
using GalvoNor;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Players joining the TV and the AI's messages.</summary>
    public class NetworkTests
    {
        [Fact]
        public void AStateWhosePartGoesFromNothingToAValueIsSentAgain()
        {
            // The TV sends a player's state to the phone only when it differs from the one it sent last.
            var walk = new WalkClientState();
            // Each SetClean marks the state as sent, so the next isDirty sees only the one field
            // just set, going from nothing to a value.
            walk.SetClean();
            walk.OrderedPlayersGuids = new[] { "AI-1", "AI-2" };
            Assert.True(walk.isDirty(), "the players' order");
            walk.SetClean();
            walk.OtherPlayerGuid = "AI-2";
            Assert.True(walk.isDirty(), "the tactical game's other player");
            walk.SetClean();
            walk.IsTutorial = true;
            Assert.True(walk.isDirty(), "the tutorial");
            var secret = new SecretClientState();
            secret.SetClean();
            secret.TargetPlayerGuid = "AI-1";
            Assert.True(secret.isDirty(), "the secret mission's target");
        }

        [Fact]
        public void APhonesPlayerDataCreatesItsPlayerOnTheTv()
        {
            TvBoot.Start(players: 2);
            var phone = new NetworkClient();
            try
            {
                // NetworkServer.listenPort is the port the booted TV listens on.
                phone.Connect("127.0.0.1", NetworkServer.listenPort);
                // The assertions follow Send with no frame stepped in between, so the player must
                // exist by the time Send returns.
                phone.Send(MyNetworkManager.PLAYER_DATA_MSG, Join(NetworkVersioning.V1));

                PlayerData player = MyNetworkManager.Instance.GetPlayerData("phone-1");
                // Name and avatar are the ones Join put in the message.
                Assert.Equal("Ana", player.PlayerName);
                Assert.Equal(5, player.AvatarId);
                Assert.False(player.IsAI);
            }
            finally
            {
                phone.Shutdown();
            }
        }

        [Fact]
        public void APhoneIsRefusedWhenItsVersionDiffersOrASessionRuns()
        {
            TvBoot.Start(players: 2);
            var phone = new NetworkClient();
            int reason = -1;
            // The handler stores the refusal's reason code; -1 means no refusal has arrived.
            phone.RegisterHandler(MyNetworkManager.REJECT_MSG, m => reason = m.ReadMessage<IntegerMessage>().value);
            try
            {
                phone.Connect("127.0.0.1", NetworkServer.listenPort);
                // A build number one above V1 must be refused as VersionMismatch.
                phone.Send(MyNetworkManager.PLAYER_DATA_MSG, Join(NetworkVersioning.V1 + 1));
                Assert.Equal((int)MyNetworkManager.DisconnectionReason.VersionMismatch, reason);

                // With sign-in off, even a matching version is refused as GameFullOrNotFound, and
                // no player is made.
                MyNetworkManager.Instance.SignInPlayersEnabled = false;
                // The same client connects again after its first refusal.
                phone.Connect("127.0.0.1", NetworkServer.listenPort);
                phone.Send(MyNetworkManager.PLAYER_DATA_MSG, Join(NetworkVersioning.V1));
                Assert.Equal((int)MyNetworkManager.DisconnectionReason.GameFullOrNotFound, reason);
                Assert.False(MyNetworkManager.Instance.HasPlayer("phone-1"));
            }
            finally
            {
                phone.Shutdown();
            }
        }

        [Fact]
        public void AStateSentToAnAiPlayerReachesItsAiAsAnEvent()
        {
            CustSceneContext lobby = TvBoot.StartLobby();
            ServerPlayer player = lobby.CustPlayerManager.Players[0];
            var state = new CustClientState { UIState = CustUIClientStates.FINISHED };
            CustStateUpdateMessageEvent received = null;
            KNEvents.KNEventDelegate<CustStateUpdateMessageEvent> listener = e => received = e;
            KNEvents.Instance.AddListener(listener);
            try
            {
                // reason: the listener is removed right after this call and received is still
                // checked, so the event must be raised synchronously inside SendMessageToClient.
                // It carries the player's guid and the very same message object, and the AI moves
                // to the message's UIState.
                NetworkSender.Instance.SendMessageToClient(lobby.LevelId, state, player.Guid);
            }
            finally
            {
                KNEvents.Instance.RemoveListener(listener);
            }

            Assert.Equal(player.Guid, received.PlayerGuid);
            Assert.Same(state, received.Message);
            Assert.True(player.AI.IsInState(CustUIClientStates.FINISHED));
        }

        [Fact]
        public void APhoneThatConnectsWhileTheLobbyLoadsGetsItsCrate()
        {
            TvBoot.Start(players: 3);
            // Steps until the lobby's scene is set as the active game, before the lobby has
            // started.
            while (SceneLoader.Instance.ActiveGame == null)
            {
                Engine.Step();
            }

            // The lobby's scene is in, not yet started; the phone joins when the TV tells it the levels, as a phone does.
            var phone = new NetworkClient();
            // The phone sends its data only when the levels message arrives, so it joins while the
            // TV is still loading the lobby.
            phone.RegisterHandler(MyNetworkManager.LEVELS_MSG, m => phone.Send(MyNetworkManager.PLAYER_DATA_MSG, Join(NetworkVersioning.V1)));
            try
            {
                phone.Connect("127.0.0.1", NetworkServer.listenPort);
                // Ten frames let the lobby start, and it must then hold a player for phone-1.
                for (int frame = 0; frame < 10; frame++)
                {
                    Engine.Step();
                }

                var lobby = (CustSceneContext)SceneLoader.Instance.ActiveServerContext;
                Assert.NotNull(lobby.CustPlayerManager.GetPlayerFromGuid("phone-1"));
            }
            finally
            {
                phone.Shutdown();
            }
        }

        [Fact]
        public void APhoneThatJoinsAfterAnotherLeftTakesAPlayerIdNoOneHolds()
        {
            CustSceneContext lobby = TvBoot.StartLobby(players: 2);
            var phones = new[] { new NetworkClient(), new NetworkClient(), new NetworkClient() };
            try
            {
                // phone-0 joins, phone-1 joins, phone-0 leaves, then phone-2 joins into the freed
                // place.
                for (int i = 0; i < phones.Length; i++)
                {
                    phones[i].Connect("127.0.0.1", NetworkServer.listenPort);
                    phones[i].Send(MyNetworkManager.PLAYER_DATA_MSG, Join(NetworkVersioning.V1, "phone-" + i));
                    Steps(10);
                    if (i == 1)
                    {
                        // The first phone leaves the lobby, which takes its player out.
                        phones[0].Disconnect();
                        Steps(10);
                    }
                }

                // The 2 boot players plus phone-1 and phone-2 make 4, and all ids being distinct
                // shows that phone-2 took no id still held.
                var ids = lobby.CustPlayerManager.Players.Select(p => p.PlayerID).ToList();
                Assert.Equal(4, ids.Count);
                Assert.Equal(ids.Count, ids.Distinct().Count());
            }
            finally
            {
                foreach (NetworkClient phone in phones)
                {
                    phone.Shutdown();
                }
            }
        }

        private static void Steps(int frames)
        {
            for (int frame = 0; frame < frames; frame++)
            {
                Engine.Step();
            }
        }

        internal static PlayerDataMessage2 Join(int version, string guid = "phone-1")
        {
            return new PlayerDataMessage2
            {
                PlayerGuid = guid, Name = "Ana", AvatarId = 5, ColorId = PlayerData.NO_COLOR_ID, ServerBuildNumber = version,
                SKU = string.Empty, UniqueSessionId = string.Empty, GameId = string.Empty
            };
        }
    }
}
