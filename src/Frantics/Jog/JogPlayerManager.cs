/*
 * Server-side manager of the Jog players. It finds its scene context in Awake, listens for death,
 * trampoline, reset, swipe and dragon-door events, and turns player swipes into moves on the grid
 * manager, which owns lane and row positions. m_RemainingPlayers holds the guids of living players
 * in list order. Deaths remove entries, and when the list empties the round ends once, guarded by
 * m_RoundEnded. Each frame after the game starts, Update copies grid positions onto player
 * transforms and plays stack and push animations from the grid's per-frame situations, then clears
 * those situations. m_AllowedDirections gates swipes and is mirrored onto every player's client
 * state.
 */
using System;
using System.Collections.Generic;
using Frantics.Common;
using GalvoNor;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Core;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LansaRex.CameraSystem;
using LansaRex.Trophies;

namespace Frantics.Jog
{
    public class JogPlayerManager : ServerPlayerManager, IJogSceneContextInjector
    {
        /// <summary>
        /// Raised by CheckRemainingPlayers after the round-end processing, so listeners see it
        /// after RoundEndedEvent.
        /// </summary>
        public class AllPlayersDead : KNBaseEvent
        {
        }

        /// <summary>
        /// Bit flags of the swipe directions the server accepts; EnableJumping and EnableLaneMoving
        /// set or clear bits in it.
        /// </summary>
        private GenericSwipeInput.SwipeDirections m_AllowedDirections = GenericSwipeInput.SwipeDirections.All;
        private JogTurboGridManager m_GridManager;
        /// <summary>
        /// Guids of living players in spawn order. It is rebuilt on reset and init and shrunk in
        /// OnPlayerDied. RemainingPlayers returns this list by reference, but reset and init assign
        /// a new list, so a list fetched earlier can go stale.
        /// </summary>
        private List<string> m_RemainingPlayers = new List<string>();
        private bool m_ControllsAreDisabled;
        /// <summary>
        /// Set in SetRoundResultClientStates and cleared in OnResetGame. While it is set, deaths no
        /// longer change the list, and AllPlayersDied returns early.
        /// </summary>
        private bool m_RoundEnded;
        /// <summary>
        /// Never cleared in this class, so the world-record trophy is unlocked at most once per
        /// manager instance.
        /// </summary>
        private bool m_ReportedFullStack;

        public JogSceneContext JogSceneContext { get; set; }

        /// <summary>
        /// The setter also sets the action button of every player in the scene context's player
        /// manager to the opposite of the value. While it is true, OnSwipeMessage drops all swipes.
        /// </summary>
        public bool ControllsAreDisabled
        {
            get
            {
                return m_ControllsAreDisabled;
            }
            set
            {
                m_ControllsAreDisabled = value;
                foreach (var p in JogSceneContext.PlayerManager.Players)
                {
                    p.BaseClientState.ActionButtonInteractable = !value;
                }
            }
        }

        public List<string> RemainingPlayers
        {
            get
            {
                return m_RemainingPlayers;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Must run before the next line; if no JogSceneContext is found, the property stays
            // null and reading GridManager throws.
            this.Inject(gameObject);
            m_GridManager = JogSceneContext.GridManager;

            // Every listener added here is removed in OnDestroy with the same handler.
            KNEvents.Instance.AddListener<JogPlayer.PlayerDied>(OnPlayerDied);
            KNEvents.Instance.AddListener<JogPlayer.TrampolineTriggered>(OnTrampolineTriggered);
            KNEvents.Instance.AddListener<JogGameState.ResetGameEvent>(OnResetGame);
            KNEvents.Instance.AddListener<JogSwipeMessageMessageEvent>(OnSwipeMessage);
            KNEvents.Instance.AddListener<DragonDoorFailed>(OnDragonDoorFailed);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<JogPlayer.PlayerDied>(OnPlayerDied);
            KNEvents.Instance.RemoveListener<JogPlayer.TrampolineTriggered>(OnTrampolineTriggered);
            KNEvents.Instance.RemoveListener<JogGameState.ResetGameEvent>(OnResetGame);
            KNEvents.Instance.RemoveListener<JogSwipeMessageMessageEvent>(OnSwipeMessage);
            KNEvents.Instance.RemoveListener<DragonDoorFailed>(OnDragonDoorFailed);
        }

        /// <summary>
        /// When the last player is gone, the round is ended first and AllPlayersDead is raised
        /// afterwards.
        /// </summary>
        private void CheckRemainingPlayers()
        {
            if (m_RemainingPlayers.Count == 0)
            {
                AllPlayersDied();
                KNEvents.Instance.Raise(new AllPlayersDead());
            }
        }

        /// <summary>
        /// The list is cleared before the result states are set, so no player scores a point when
        /// everyone died.
        /// </summary>
        private void AllPlayersDied()
        {
            if (m_RoundEnded)
            {
                return;
            }

            m_RemainingPlayers.Clear();
            SetRoundResultClientStates();
            KNEvents.Instance.Raise(new JogGameState.RoundEndedEvent());
        }

        /// <summary>
        /// Marks the round as ended and raises one +1 point event for each player still in
        /// m_RemainingPlayers, looked up by guid. For example, with four players where A and C are
        /// still alive, two events are raised. It then hides every player's sabotage icons.
        /// </summary>
        public void SetRoundResultClientStates()
        {
            m_RoundEnded = true;
            List<String> playerGuids = (from p in (Players) select p.Guid).ToList();
            foreach (string playerGuid in playerGuids)
            {
                if (m_RemainingPlayers.Contains(playerGuid))
                {
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                    {
                        Addition = 1,
                        PlayerIndex = GetPlayerIndex(playerGuid),
                        RoundNumber = SceneContext.GameState.CurrentRound
                    });
                }
            }
            UpdateAllPlayers<JogPlayer>(p =>
            {
                p.HideAllSabotageIcons();
            });
        }

        public void EnableJumping(bool enable)
        {
            // Only the Up bit changes; disabling it while the mask is All leaves Left, Right and
            // Down set.
            m_AllowedDirections = enable
                ? m_AllowedDirections | GenericSwipeInput.SwipeDirections.Up
                : m_AllowedDirections & ~GenericSwipeInput.SwipeDirections.Up;
            UpdateAllowedDirectionsOnClients();
        }

        public void EnableLaneMoving(bool enable)
        {
            // Left, Right and Down are switched together, so disabling lane moving also blocks the
            // dash down.
            m_AllowedDirections = enable
                ? m_AllowedDirections | GenericSwipeInput.SwipeDirections.Left | GenericSwipeInput.SwipeDirections.Right |
                    GenericSwipeInput.SwipeDirections.Down
                : m_AllowedDirections & ~GenericSwipeInput.SwipeDirections.Left & ~GenericSwipeInput.SwipeDirections.Right &
                    ~GenericSwipeInput.SwipeDirections.Down;

            UpdateAllowedDirectionsOnClients();
        }

        /// <summary>
        /// Copies the current mask to each player's ClientState; the cast assumes every player is a
        /// JogPlayer.
        /// </summary>
        private void UpdateAllowedDirectionsOnClients()
        {
            var players = Players;
            for (int i = 0; i < players.Count; i++)
            {
                ((JogPlayer)players[i]).ClientState.SwipeEnabledDirections = m_AllowedDirections;
            }
        }

        public void EnableInvicibility(bool enable)
        {
            var players = Players;
            for (int i = 0; i < players.Count; i++)
            {
                ((JogPlayer)players[i]).EnableInvicibility(enable);
            }
        }

        public void SetAnimationSpeed(float speed)
        {
            var players = Players;
            for (int i = 0; i < players.Count; i++)
            {
                ((JogPlayer)players[i]).SetAnimationSpeed(speed);
            }
        }

        public void ResetAnimationSpeed()
        {
            var players = Players;
            for (int i = 0; i < players.Count; i++)
            {
                ((JogPlayer)players[i]).ResetAnimationSpeed();
            }
        }

        public void AllPlayersShowLives(bool show, float duration = 1f)
        {
            var players = Players;
            for (int i = 0; i < players.Count; i++)
            {
                ((JogPlayer)players[i]).ShowLives(show, duration);
            }
        }

        #region Events
        private void OnTrampolineTriggered(JogPlayer.TrampolineTriggered e)
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_GREATJUMP, e.player.AvatarInfo.AvatarID, false);
            // Lifts the player by TrampolineHeightLow rows (3 by default) and passes true as the
            // third argument.
            m_GridManager.MovePlayerVertical(e.player.PlayerID, JogRules.Instance.TrampolineHeightLow, true);
        }

        private void OnResetGame(JogGameState.ResetGameEvent e)
        {
            m_RoundEnded = false;
            // Reopens the round and snapshots the guids. ResetPlayers then clears the list and
            // rebuilds it in spawn order.
            m_RemainingPlayers = Players.Select(p => p.Guid).ToList();
            ResetPlayers();
        }

        private void OnDragonDoorFailed(DragonDoorFailed e)
        {
            // Each player that still has a grid position and stands in one of the failed door's
            // obstacle lanes gets a HitAnObstacle at its own position. Players removed from the
            // grid at death are skipped.
            var pos = m_GridManager.GetPlayerPositons();
            for (var i = 0; i < Players.Count; i++)
            {
                var player = Players[i] as JogPlayer;
                if (pos.ContainsKey(player.PlayerID))
                {
                    var p = pos[player.PlayerID];
                    if (e.ObstacleLanes.Contains(p.x))
                    {
                        KNEvents.Instance.Raise(new HitAnObstacle
                        {
                            Obstacle = e.Obstacle,
                            PlayerId = player.PlayerID,
                            SplatPrefab = e.SplatPrefab,
                            UsePlayerPosition = true,
                            Offset = Vector3.zero
                        });
                    }
                }
            }
        }

        private void OnSwipeMessage(JogSwipeMessageMessageEvent e)
        {
            // The sender's guid is mapped to a player index before the swipe is handled.
            if (m_ControllsAreDisabled) return;
            SwipeReceivedForID(GetPlayerIndex(e.PlayerGuid), e.Message.Swipe);
        }
        #endregion

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();
            // Sizes the spawn manager for the number of players created.
            m_PlayerSpawnManager.Init(Players.Count);
        }

        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();

            // The alive order of the players is based on the order of the list.
            // Cache all player guids at the beginning of a round, every other list doesn't work.
            m_RemainingPlayers = Players.Select(p => p.Guid).ToList();

            // Init lives
            this.UpdateAllPlayers((JogPlayer p) => p.SetLives(JogRules.Instance.NumLives));
        }

        [ContextMenu("ResurrectPlayers")]
        private void DebugResurrectPlayers()
        {
            ResetPlayers();
        }

        /// <summary>
        /// Inverted controllers flip both axes first. Idle, dead, rocket-riding and input-blocked
        /// players are ignored. The larger axis decides the move, and a tie counts as horizontal.
        /// Example: (0.3, -0.8) is vertical and downward, so it dashes down if Down is allowed.
        /// </summary>
        public void SwipeReceivedForID(int id, Vector2 swipe)
        {

            var player = (JogPlayer)GetPlayerFromIndex(id);

            if (player.ControllerIsInverted)
            {
                swipe.x = -swipe.x;
                swipe.y = -swipe.y;
            }

            if (Equals(player.CurrentState, JogPlayer.EPlayerState.IDLE) || Equals(player.CurrentState, JogPlayer.EPlayerState.DEAD) || player.IsOnARocket
                || player.BlockedInput)
            {
                return;
            }

            var vertical = Mathf.Abs(swipe.y) > Mathf.Abs(swipe.x);
            if (vertical)
            {
                if ((m_AllowedDirections & GenericSwipeInput.SwipeDirections.Up) != 0 && swipe.y > 0)
                {
                    m_GridManager.MovePlayerVertical(player.PlayerID, +1);
                }
                else if ((m_AllowedDirections & GenericSwipeInput.SwipeDirections.Down) != 0 && swipe.y < 0)
                {
                    // Asks for -10 rows, the same as the grid height set in ResetPlayers, passes
                    // JumpDownEnabled as the third argument, and then plays the dash.
                    m_GridManager.MovePlayerVertical(player.PlayerID, -10, JogRules.Instance.JumpDownEnabled);
                    player.DashDown();
                }
            }
            else
            {
                // Only the Right bit is checked, because EnableLaneMoving toggles Left and Right
                // together. Any x that is not positive, including 0, moves the player one lane
                // left.
                if ((m_AllowedDirections & GenericSwipeInput.SwipeDirections.Right ) != 0)
                {
                    m_GridManager.MovePlayerHorizontal(player.PlayerID, swipe.x > 0 ? +1 : -1);
                }
            }
        }

        /// <summary>
        /// Resets the spawn manager, clears the lanes and rebuilds the grid as 6 lanes by 10 rows.
        /// It then activates each player, sets it idle, adds it to the remaining list and places it
        /// in its next spawn lane at row 0.
        /// </summary>
        public override void ResetPlayers()
        {
            m_PlayerSpawnManager.Reset();
            base.ResetPlayers();

            JogSceneContext.LaneManager.ClearLanes();

            m_RemainingPlayers.Clear();

            m_PlayerSpawnManager.Reset();

            m_GridManager.InitWithLanesAndRows(6, 10);

            // Place players
            for (var i = 0; i < Players.Count; i++)
            {
                // The cast assumes the spawn manager is a SpawnInLane.
                var laneId = ((SpawnInLane)m_PlayerSpawnManager).GetNextLaneId();

                var player = (JogPlayer)Players[i];
                player.gameObject.SetActive(true);

                player.ChangeState(JogPlayer.EPlayerState.IDLE);
                m_RemainingPlayers.Add(player.Guid);

                // Parenting to the movement frame makes players travel forward with it; the next
                // line then sets the world position to the lane's spawn point.
                player.cachedTransform.SetParent(JogSceneContext.PlayerMovementFrame.cachedTransform, false);
                player.cachedTransform.position = JogSceneContext.LaneManager.GetLaneByIndex(laneId).PlayerTransform.position;

                m_GridManager.SetPlayer(player.PlayerID, new JogTurboGridManager.Pos { x = laneId, y = 0 });
            }
        }

        /// <summary>
        /// The slow motion starts at Low priority on every death, even after the round has ended. A
        /// guid is counted only once, while it is still in the remaining list.
        /// </summary>
        private void OnPlayerDied(JogPlayer.PlayerDied e)
        {
            JogSceneContext.StartSlowMo(JogRules.Instance.DeathSlowMoTimeScale, JogRules.Instance.DeathSlowMoDuration, JogSceneContext.SlowMoPrio.Low);

            if (!m_RoundEnded && m_RemainingPlayers.Contains(e.guid))
            {
                m_GridManager.RemovePlayer(GetPlayerFromGuid(e.guid).PlayerID);
                m_RemainingPlayers.Remove(e.guid);
                UpdateAlivePlayers();
                CheckRemainingPlayers();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Nothing is moved or animated until the game has started.
            if (!SceneContext.GameState.IsGameStarted)
            {
                return;
            }
            if (m_GridManager != null)
            {
                var posCache = m_GridManager.GetPlayerPositons();
                // Update Position
                var playerCache = Players;
                var situations = m_GridManager.GetPlayerSituations();

                var shake = false;
                int countP = 0;
                int reference = -1;
                for (var i = 0; i < playerCache.Count; i++)
                {
                    // Positions and situations are looked up by the loop index i.
                    if (posCache.ContainsKey(i))
                    {
                        var player = (JogPlayer) playerCache[i];
                        var pos = posCache[i];

                        var situation = situations[i];
                        var lane = JogSceneContext.LaneManager.GetLaneByIndex(pos.x);
                        var lpos = lane.PlayerTransform.position;
                        var gpos = player.cachedTransform.position;
                        // X comes from the lane's transform, y is the grid row used directly as
                        // world height, and z is kept so the movement frame's forward motion is
                        // preserved.
                        player.cachedTransform.position = new Vector3(lpos.x, pos.y, gpos.z);

                        // The lane of the first player is the reference. If that player has no
                        // grid position, reference stays -1 and countP stays 0.
                        if(i == 0) {
                            reference = pos.x;
                        }

                        // Counts living, stacked players in the reference lane; the trophy check
                        // below uses this count.
                        if(player.IsAlive && situation.IsStacked && reference == pos.x) {
                            countP++;
                        }


                        player.SetAnim(situation.IsStacked, situation.IsStackedBottom, !situation.OnGround, situation.BottomPlayerId);

                        if (situation.IsPushing)
                        {
                            player.PlayPushing(situation.MovedHorizontalOffset, true);
                        }
                        // Credits a stat to each pushing player whose lane difference equals the
                        // pushed player's offset and who is on the same row. Example: a player at
                        // x=3 pushed with offset 1 matches a pusher at x=2, since 3-2=1.
                        if (situation.IsPushed)
                        {
                            for (int j = 0; j < playerCache.Count; j++)
                            {
                                if (posCache.ContainsKey(j) && j!=i )
                                {
                                    if (situations[j].IsPushing)
                                    {
                                        var enemypos = posCache[j];
                                        if (situation.MovedHorizontalOffset == pos.x - enemypos.x && pos.y == enemypos.y)
                                        {
                                            var enemy = playerCache[j];
                                            player.AddToEnemyStat(enemy.PlayerData.Guid,1);
                                        }
                                    }
                                }
                            }
                            shake = true;
                            player.PlayPushed(situation.MovedHorizontalOffset);
                        }

                        if (situation.PushFailOffset != 0)
                        {
                            shake = true;
                            player.PlayPushing(situation.PushFailOffset, false);
                        }
                    }
                }

                // At most one shake is raised per frame, however many pushes happened.
                if (shake)
                {
                    KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera
                    {
                        duration = JogRules.Instance.BumpShakeDuration,
                        intensity = JogRules.Instance.BumpShakeIntensity
                    });
                }

                // Needs exactly four stacked in the reference lane and at least one player who is
                // not controlled by AI.
                if(countP==4 && !m_ReportedFullStack) {
                    if(Players.Any(p=>!p.PlayerData.IsControlledByAI)) {
                        m_ReportedFullStack = true;
                        TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.FRANTICSTROPHY_WORLDRECORD);
                    }
                }

                

                // Situations are consumed once per frame, so they are cleared after use.
                m_GridManager.ClearPlayerSituations();
            }
        }
    }
}
