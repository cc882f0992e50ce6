using System;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.UIServer;
using GalvoNor;

namespace Frantics.Walk
{
    /// <summary>
    /// Walk-specific player manager. It orders player data by crowns, sets up visuals when players
    /// are created, and stops walking when the fox takes over. SetAllClientStates derives each
    /// client's UI state and widget flags from WalkGameState's current state and ready set.
    /// WalkGameState calls it after selections, ready messages, joins and state changes.
    /// </summary>
    public class WalkPlayerManager : ServerPlayerManager, IWalkSceneContextInjector
    {
        public WalkSceneContext WalkSceneContext { get; set; }

        public bool AllPlayersHasAllData
        {
            get
            {
                // An empty player list counts as ready, because TrueForAll returns true on no
                // elements.
                return Players.TrueForAll(x => x.PlayerData.HasAllData);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<WalkGyroAxisMessageEvent>(OnGyroAxisMessage);
        }

        private void OnGyroAxisMessage(WalkGyroAxisMessageEvent e)
        {
        }

        protected override List<PlayerData> GetOrderedPlayerData(List<PlayerData> data)
        {
            // Ascending by crown count, with ties broken by Guid. Example: players with 2, 0 and 2
            // crowns come out with the 0-crown player first, followed by the two 2-crown players
            // in Guid order.
            return data
                .OrderBy(d => d.CrownsCount)
                .ThenBy(d => d.Guid)
                .ToList();
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();

            for (int index = 0; index < Players.Count; ++index)
            {
                (Players[index] as WalkPlayer).SetInitialVisuals();
            }
        }

        /// <summary>
        /// While waiting for ready, a ready player gets ACTION_BUTTON and an unready one gets
        /// SHOW_TACTICAL with the widget's waiting flag set. During loading, or while the last game
        /// in SceneLoader has not started, the state is LOOK_AT_TV. A debug session shows the game
        /// list, and any other case gets LOOK_AT_TV. The widget mode is always Crowns.
        /// </summary>
        public void SetAllClientStates()
        {
            foreach (WalkPlayer player in Players)
            {
                System.Enum playerState = UIClientStates.EMPTY;
                DisplayMode displayMode = DisplayMode.Crowns;
                bool needReady = false;

                var state = WalkSceneContext.WalkGameState.CurrentState;

                if (state == WalkGameState.EGameState.WaitForReadyState)
                {
                    // refresh the ready hashset
                    bool ready = WalkSceneContext.WalkGameState.ReadyPlayers.Contains(player.Guid);
                    if (ready)
                    {
                        // tell the player that a game will start soon
                        playerState = UIClientStates.ACTION_BUTTON;
                    }
                    else
                    {
                        // or ask them for ready
                        playerState = WalkUIClientStates.SHOW_TACTICAL;
                        needReady = true;
                    }
                }
                else if (state == WalkGameState.EGameState.LoadGame || state == WalkGameState.EGameState.WaitUntilOnScreen || !SceneLoader.Instance.Games.Last().Started)
                {
                    playerState = UIClientStates.LOOK_AT_TV;
                }
                else if (FlowManager.Instance.GameSelection.Mode == GameSelection.GameMode.DEBUG_SESSION)
                {
                    // test all walk states!
                    playerState = WalkUIClientStates.SHOW_GAMELIST;
                }
                else
                {
                    playerState = UIClientStates.LOOK_AT_TV;
                }

                UpdateClientState(player.Guid, playerState);

                player.AvatarWidget.Mode = displayMode;
                player.AvatarWidget.IsWaitingForReady = needReady;
            }
        }

        /// <summary>
        /// Widgets are hidden first, then every player switches to an idle animation.
        /// </summary>
        public void StopPlayersWalking()
        {
            SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

            for (int index = 0; index < Players.Count; ++index)
            {
                (Players[index] as WalkPlayer).StopWalking();
            }
        }
    }
}
