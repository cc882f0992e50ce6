/*
 * Runs the server-side turn cycle for the chair mode. StartNextRound shuffles the players,
 * optionally sorts them by crowns or points, and stores the resulting turn order. StartGame or
 * StartNextTurn then shows the turn intro and gives the first turn to the player at position 0 of
 * that order. Each end-of-turn report through PlayerTurnEnded starts a coroutine that waits, for
 * the last position until nobody moves, and then either keeps the same player or advances to the
 * next one, raising AllPlayersTurnIsOver once every position has played. Deaths mark players for
 * respawn, timeouts end the active player's turn, and button messages are forwarded to the base
 * class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GalvoNor;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.Core;

namespace Frantics.Chair
{
    public class ChairPlayerManager : ServerPlayerManager, IChairSceneContextInjector
    {
        /// <summary>
        /// Handle of the pending wait started by PlayerTurnEnded. It is kept so a newer end-of-turn
        /// report or a timeout can stop it, leaving at most one wait running.
        /// </summary>
        private Coroutine m_NextPlayerCR = null;
        private bool m_IgnoreMoves = false;

        /// <summary>
        /// Player IDs in the order they take turns this round. StartNextRound rebuilds it, and it
        /// is read at the position held in m_ActivePlayerID.
        /// </summary>
        private List<int> m_PlayerTurnOrder = new List<int>();
        /// <summary>
        /// Position in m_PlayerTurnOrder of the player whose turn it is, not a player ID. -1 means
        /// no turn has started yet, and a value equal to the player count means every player has
        /// played.
        /// </summary>
        private int m_ActivePlayerID = -1;

        public ChairSceneContext ChairSceneContext { get; set; }

        List<Transform> m_WaitingSpawnPointsOrdered = new List<Transform>();

        protected override void Awake()
        {
            base.Awake();
            // Resolves ChairSceneContext from the parent hierarchy before any other method reads
            // it.
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<ChairButtonDownMessageEvent>(OnButtonDownMessage);
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();

            // The cast requires the spawn manager to be a SpawnInLine; any other type throws here.
            var spawnInLine = (SpawnInLine)PlayerSpawnManager;
            m_WaitingSpawnPointsOrdered = spawnInLine.GetAllSpawnPoints();
        }

        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();

            // Subscribed only once players are initialized, so a death is handled only after the
            // player list exists.
            KNEvents.Instance.AddListener<PlayerDied>(OnPlayerDied);

            ChangeAllPlayerState(ChairPlayer.EPlayerState.IDLE);
        }

        public void RespawnPlayer(int playerId)
        {
            var chairPlayer = GetPlayerFromIndex(playerId) as ChairPlayer;
            // The player's own transform is the fallback, so without a level spawn manager the
            // player is respawned where it already stands.
            var spawnTransform = chairPlayer.cachedTransform;
            var spawnManager = ((ChairGameState)ChairSceneContext.GameState).CurrentLevel.PlayerSpawnManager;
            if (spawnManager != null)
            {
                spawnTransform = spawnManager.GetNextSpawnPoint(0);
            }
            chairPlayer.cachedTransform.position = spawnTransform.position;
            chairPlayer.cachedTransform.rotation = spawnTransform.rotation;
            chairPlayer.Respawn();
        }

        public void StartGame()
        {
            UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.WAIT_FOR_OTHER_PLAYERS);

            // place players back to where they were waiting to start
            ChangeAllPlayerState(ChairPlayer.EPlayerState.WAITING_TO_BE_SPAWNED);

            // StartNextTurn reads m_PlayerTurnOrder by position, so StartNextRound must already
            // have filled it with one entry per player.
            StartNextTurn();
        }

        public void DisableAllPlayers()
        {
            // Puts every player in WAITING_TO_BE_SPAWNED, the state that ActivateNextPlayerTurn
            // treats as needing a respawn when that player's turn comes.
            var playerList = Players;
            for(int i = 0; i < playerList.Count; i++)
            {
                var chairPlayer = playerList[i] as ChairPlayer;
                chairPlayer.ChangeState(ChairPlayer.EPlayerState.WAITING_TO_BE_SPAWNED);
            }
        }

        // called at setup/start game to init round order
        public void StartNextRound()
        {
            var currentGameState = ChairSceneContext.GameState as ChairGameState;
            D.GameLog(
                "StartNextRound - ActiveTurn: " + currentGameState.ActiveTurn + ", " +
                "NumberOfTurns: " + currentGameState.CurrentLevel.NumberOfTurns + ", " +
                "currentRound: " + ChairSceneContext.GameState.CurrentRound + " , " +
                "time: " + Time.time, null);

            // Resetting to -1 makes the round's first ActivateNextPlayerTurn start at position 0.
            m_ActivePlayerID = -1;
            m_PlayerTurnOrder.Clear();

            var allPlayers = new List<ServerPlayer>(Players);
            // Random sort keys shuffle the players. With StartOrder Default this shuffle alone
            // decides the order; otherwise it is the input that the sort below rearranges.
            allPlayers = allPlayers.OrderBy(p => Random.Range(0, int.MaxValue)).ToList();

            if (ChairRules.Instance.StartOrder != ChairRules.StartOrders.Default)
            {
                // Round 1 orders by crowns and later rounds by points, both ascending.
                // LeastPointsStartFirst keeps that order and MostPointsStartFirst reverses it.
                // Example: crowns 3, 1, 2 sort to 1, 2, 3, and with MostPointsStartFirst the
                // player with 3 crowns goes first.
                if (ChairSceneContext.GameState.CurrentRound == 1)
                {
                    allPlayers.Sort((ServerPlayer p1, ServerPlayer p2) => { return p1.PlayerData.CrownsCount.CompareTo(p2.PlayerData.CrownsCount); });
                    if (ChairRules.Instance.StartOrder == ChairRules.StartOrders.MostPointsStartFirst)
                        allPlayers.Reverse();
                }
                else
                {
                    allPlayers.Sort((ServerPlayer p1, ServerPlayer p2) => { return p1.PlayerData.PointsCount.CompareTo(p2.PlayerData.PointsCount); });
                    if (ChairRules.Instance.StartOrder == ChairRules.StartOrders.MostPointsStartFirst)
                        allPlayers.Reverse();
                }
            }

            foreach (ChairPlayer player in allPlayers)
            {
                // Velocity and hit lists are cleared for each player so nothing carries over from
                // the previous round.
                player.ResetVelocity();
                player.ResetHitPlayers();

                m_PlayerTurnOrder.Add(player.PlayerID);
            }
        }

        public void StartNextTurn()
        {
            // The intro includes a timed wait, so the work runs as a coroutine.
            StartCoroutine(StartNextTurnCR());
        }

        IEnumerator StartNextTurnCR()
        {
            var currentGameState = ChairSceneContext.GameState as ChairGameState;

            D.GameLog(
                "StartNextTurnCR - ActiveTurn: " + currentGameState.ActiveTurn + ", " +
                "NumberOfTurns: " + currentGameState.CurrentLevel.NumberOfTurns + ", " +
                "currentRound: " + ChairSceneContext.GameState.CurrentRound + " , " +
                "time: " + Time.time, null);

            UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOOK_AT_TV); // bad name, but this is where we show stuff. Hint messages defined by GUI display component

            // Only the ROUND and PRACTICE states hand out a turn; in any other state the coroutine
            // does nothing beyond logging and switching clients to LOOK_AT_TV.
            if (ChairSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
            {
                var setup = new HintSetup();
                // The turn number is shown 1-based: with ActiveTurn 0 and NumberOfTurns 3, the
                // text receives 1 and 3 as its two arguments.
                setup.hintText = ChairRules.Instance.TurnIntroText.NapLocalized(currentGameState.ActiveTurn + 1, currentGameState.CurrentLevel.NumberOfTurns);
                setup.hintPosition = HintSetup.HintPosition.CENTER;
                setup.ShouldLocalize = false;
                KNEvents.Instance.Raise(new Frantics.UI.UIServerMessageWidget.ShowHintEvent { m_setup = setup });
                yield return new WaitForSeconds(ChairRules.Instance.TurnIntroWaitTime);
                // Clients get the action-button UI from the second turn of a round onward; on the
                // first turn (ActiveTurn 0) they keep their current UI state.
                if (currentGameState.ActiveTurn > 0) UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.ACTION_BUTTON);

                // Resetting to -1 makes ActivateNextPlayerTurn increment to position 0, giving the
                // turn to the first player in the order.
                m_ActivePlayerID = -1;
                ActivateNextPlayerTurn();

                // The hint is hidden only after the first player's turn has been started.
                KNEvents.Instance.Raise(new Frantics.UI.UIServerMessageWidget.HideHintEvent());
            }
            if (ChairSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.PRACTICE)
            {
                // Practice skips the hint but keeps the same wait before the first turn.
                yield return new WaitForSeconds(ChairRules.Instance.TurnIntroWaitTime);
                m_ActivePlayerID = -1;
                ActivateNextPlayerTurn();
            }
        }

        /// <summary>
        /// Mainly called when a player stops moving, to start the turn of the next player
        /// But right at the start of the round, this initializes player 1 to start
        /// </summary>
        void ActivateNextPlayerTurn(bool prolongTurn = false)
        {
            D.GameLog("ActivateNextPlayerTurn - prolongTurn: " + prolongTurn + ", " + "time: " + Time.time, null);

            // Already past the last player, nothing to do
            if (m_ActivePlayerID >= Players.Count)
                return;
            // Coin spawners resume and every player's hit list is cleared on each call, whether
            // the turn passes on or is prolonged.
            ChairSceneContext.GameState.ResumeCoinSpawners();
            foreach (ChairPlayer player in Players)
            {
                player.ResetHitPlayers();
            }

            // With prolongTurn the index stays put and the same player keeps the turn; StartTurn
            // is not called again for it here.
            if (!prolongTurn)
            {
                // Example with 3 players: index 2 becomes 3, which equals the count, so
                // AllPlayersTurnIsOver is raised, and the check at the top makes later calls
                // return at once.
                m_ActivePlayerID++;

                // If exceeds player count, end the round!
                if (m_ActivePlayerID >= Players.Count)
                {
                    KNEvents.Instance.Raise(new AllPlayersTurnIsOver());
                    return;
                }

                // If player is dead, respawn!
                ChairPlayer nextPlayer = GetPlayerFromIndex(m_PlayerTurnOrder[m_ActivePlayerID]) as ChairPlayer;
                // Players that are falling or still waiting to be spawned are also moved to a
                // spawn point before their turn starts.
                if (!nextPlayer.IsAlive || nextPlayer.CurrentState == ChairPlayer.EPlayerState.WAITING_TO_BE_SPAWNED || nextPlayer.IsFalling)
                {
                    RespawnPlayer(nextPlayer.PlayerID);
                }
                nextPlayer.StartTurn();
            }
        }

        protected override void OnRestorePlayerState(string guid)
        {
            base.OnRestorePlayerState(guid);

            D.GameLog("OnRestorePlayerState - guid: " + guid + ", ChairSceneContext.SpecificGameState.CurrentLevel: " + ChairSceneContext.SpecificGameState.CurrentLevel, null);
            // The minimap is sent only once a level exists; a player restored earlier gets nothing
            // here.
            if (ChairSceneContext.SpecificGameState.CurrentLevel != null)
            {
                ChairSceneContext.ChairServerUI.SendMinimapToClient(guid);
            }
        }

        IEnumerator ActivateNextPlayerTurnCR(bool prolongTurn)
        {
            D.GameLog("ActivateNextPlayerTurnCR - prolongTurn: " + prolongTurn + ", m_IgnoreMoves: " + m_IgnoreMoves + ", time: " + Time.time, null);

            bool isEndOfTurn = m_ActivePlayerID + 1 >= Players.Count; // check if the player that just played is the last one

            if (isEndOfTurn) // if it's the end of the turn, then wait for everyone to stop moving before starting a new turn
            {
                // Example with 4 players: index 3 gives 3 + 1 >= 4, so this wait runs; index 1
                // skips it, and the next turn starts in the same frame.
                foreach (ChairPlayer player in Players)
                {
                    // Jumping is blocked during the wait so nobody can start new motion that would
                    // keep the wait going.
                    player.JumpingEnabled = false;
                }

                bool isAnyoneMoving = true;
                // Polls once per frame until a full pass finds no player with IsMoving; there is
                // no time limit on this wait.
                while (isAnyoneMoving)
                {
                    isAnyoneMoving = false;
                    for (int i = 0; i < Players.Count; i++)
                    {
                        ChairPlayer player = Players[m_PlayerTurnOrder[i]] as ChairPlayer;
                        if (player.IsMoving)
                        {
                            isAnyoneMoving = true;
                            break;
                        }
                    }

                    if (isAnyoneMoving)
                    {
                        yield return null;
                    }
                }

                foreach (ChairPlayer player in Players)
                {
                    player.JumpingEnabled = true;
                }
            }

            // The handle is cleared before ActivateNextPlayerTurn runs, so StopWaitOnNextPlayer
            // will not try to stop this finished coroutine.
            m_NextPlayerCR = null;
            ActivateNextPlayerTurn(prolongTurn);
        }

        public void PlayerTurnEnded(int playerId, int playerHitCount = 1)
        {
            D.GameLog("PlayerTurnEnded - playerId: " + playerId + ", playerHitCount: " + playerHitCount + ", time: " + Time.time, null);

            // Any hit count above 0 keeps the turn with the same player, and only 0 passes it on.
            // The default of 1 therefore prolongs the turn unless the caller passes 0.
            var prolongTurn = playerHitCount > 0;
            // Stopping the earlier wait first means only the newest end-of-turn report decides
            // what happens next.
            StopWaitOnNextPlayer();
            m_NextPlayerCR = StartCoroutine(ActivateNextPlayerTurnCR(prolongTurn));
        }

        void StopWaitOnNextPlayer()
        {
            if (m_NextPlayerCR != null)
            {
                StopCoroutine(m_NextPlayerCR);
                m_NextPlayerCR = null;
            }
        }

        void OnPlayerDied(PlayerDied e)
        {
            ChairPlayer player = GetPlayerFromGuid(e.guid) as ChairPlayer;

            D.GameLog("OnPlayerDied - playr: " + player.PlayerID + ", time: " + Time.time, null);

            SpawnPlayerToPosition(e.guid);
            // This state makes ActivateNextPlayerTurn respawn the player when its turn comes.
            player.ChangeState(ChairPlayer.EPlayerState.WAITING_TO_BE_SPAWNED);
        }

        void OnButtonDownMessage(ChairButtonDownMessageEvent e)
        {
            // Forwards the pressed button id for the sending player's guid into the base class's
            // button handling.
            SetPlayerButtonDown(e.PlayerGuid, e.Message.ButtonId);
        }

        public void OnTurnTimeoutCompleted()
        {
            // Only end the turn of the player that is active
            if (m_ActivePlayerID >= 0 && m_ActivePlayerID < Players.Count)
            {
                m_IgnoreMoves = true;
                // Cancels a pending wait before ending the turn, so that wait cannot also advance
                // the turn.
                StopWaitOnNextPlayer();

                ChairPlayer player = GetPlayerFromIndex(m_PlayerTurnOrder[m_ActivePlayerID]) as ChairPlayer;
                player.EndTurn();
            }
        }

        public void OnPlaceMinesTimeoutCompleted()
        {
            UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.WAIT_FOR_OTHER_PLAYERS);
            // Switching to ROUND ends the mine-placing phase when its timer runs out;
            // StartNextTurnCR shows the turn hint only in this state.
            ChairSceneContext.GameState.ChangeState(GameStateBase.EGenericGameStates.ROUND);
        }
    }
}
