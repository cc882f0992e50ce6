/*
 * Runs the server side of the Pass round: players pass a bomb along a list of remaining players,
 * and each explosion removes one of them. Initialise takes the avatar views and widgets handed off
 * by the previous scene, keyed by player guid, and InitializePlayer reuses them for each player.
 * OnPlayersCreated builds RemainingPlayers in crown order and gives every player a hidden coin
 * counter. Button-down events move the bomb one step along that list, bouncing at the ends. Bomb
 * explosions drop the holder from the list and switch every player into a losing or waiting state.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Events;
using GalvoNor;
using UnityDBG;
using Frantics.UIClient;
using System;
using Frantics.Core;
using Frantics.PlayerComponents;

using Debug = UnityDBG.D;

namespace Frantics.Pass
{
    /// <summary>
    /// PassSceneContext is filled by Inject in Awake, and HoldingPlayer, the button handlers and
    /// OnPlayersCreated all read through it.
    /// </summary>
    public class PassPlayerManager : ServerPlayerManager, IPassSceneContextInjector
    {
        public PassServerSceneContext PassSceneContext { get; set; }
        
        //Manages "Throw"-Direction
        private int m_Direction = 1;
        /// <summary>
        /// Filled by Initialise from the scene hand-off. InitializePlayer indexes them by guid, so
        /// a guid missing from the hand-off throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Avatars.PlayerAvatarView> m_WalkAvatars;
        private Dictionary<string, PlayerAvatarWidget> m_WalkAvatarWidgets;
        /// <summary>
        /// Guid of the last player whose button-down moved the bomb. Further presses from that same
        /// guid are ignored until another guid presses or OnBombExploded clears it.
        /// </summary>
        private string m_LastGuidPlayer = string.Empty;
        /// <summary>
        /// Ascending by CrownsCount, then Guid. OnButtonDownMessage walks it to pick the next
        /// holder, and OnBombExploded shrinks it.
        /// </summary>
        private List<PassPlayer> m_RemainingPlayers = new List<PassPlayer>();

        /// <summary>
        /// Read fresh from the bomb on every access, so it follows each PassBomb call without
        /// separate bookkeeping.
        /// </summary>
        private PassPlayer HoldingPlayer
        {
            get { return PassSceneContext.PassBomb.CurrentPlayer; }
        }
        /// <summary>
        /// Null when no players remain, because FirstOrDefault returns the default for an empty
        /// list.
        /// </summary>
        public PassPlayer FirstPlayer
        {
            get { return RemainingPlayers.FirstOrDefault(); }
        }
        //Ordered by Crown Counter
        public List<PassPlayer> RemainingPlayers
        {
            get { return m_RemainingPlayers; }
            set { m_RemainingPlayers = value; }
        }

        /// <summary>
        /// Inject runs before the listeners are added so the handlers can use PassSceneContext. No
        /// matching RemoveListener calls are made here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<PassButtonDownMessageEvent>(OnButtonDownMessage);
            KNEvents.Instance.AddListener<PassButtonUpMessageEvent>(OnButtonUpMessage);
            KNEvents.Instance.AddListener<PassBombExplodedEvent>(OnBombExploded);
        }

        public override void Initialise()
        {
            // The hand-off dictionaries are stored before base.Initialise so that InitializePlayer
            // can look up views and widgets by guid.
            AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();
            m_WalkAvatars = handOffInfo.AvatarViews;
            m_WalkAvatarWidgets = handOffInfo.AvatarWidgets;

            base.Initialise();
        }

        /// <summary>
        /// Reuses the avatar that was already on screen. The player takes the view's world pose,
        /// and the view is reparented under VisualsRoot with worldPositionStays true, so it does
        /// not jump.
        /// </summary>
        protected override void InitializePlayer(ServerPlayer player, int playerIndex, PlayerData data, BaseClientState clientState)
        {
            Avatars.PlayerAvatarView avatarView = m_WalkAvatars[data.Guid];
            PlayerAvatarWidget widget = m_WalkAvatarWidgets[data.Guid];

            player.transform.position = avatarView.transform.position;
            player.transform.rotation = avatarView.transform.rotation;

            // Shifts the widget 200 units down and 100 right of where the previous scene left it.
            widget.transform.position += Vector3.down * 200f + Vector3.right * 100f;

            avatarView.transform.SetParent(player.VisualsRoot, true);

            player.Initialize(playerIndex, avatarView, widget, data.Guid, SceneContext.ServerUI.AvatarsPanel, clientState);
            
            // Called once for each player initialised, after that player is fully set up.
            FlowManager.Instance.HandOffCompleted();
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();

            // Every created player is appended, then the list is re-sorted by the same key
            // GetOrderedPlayerData uses. For example, crowns 3, 1, 1 with guids b, c, a sort to a,
            // c, b.
            for (int i = 0; i < Players.Count; i++)
                RemainingPlayers.Add((PassPlayer)Players[i]);
            RemainingPlayers = RemainingPlayers.OrderBy(d => d.PlayerData.CrownsCount).ThenBy(d => d.Guid).ToList();
            // Each coin counter is spawned at its avatar widget's position but starts disabled. It
            // is shown only for winners on the last bomb, and each client UI is cleared to EMPTY.
            this.ForEach<PassPlayer>(p =>
            {
                PassCoinUI coinUI = PassSceneContext.SpecificServerUI.InstantiateCoinUI(p, p.AvatarWidget.GetComponent<RectTransform>());
                p.InitCoinCounter(coinUI);
                p.EnableCoinCounter(false);
                UpdateClientState(p.Guid, UIClientStates.EMPTY);
            });
        }

        /// <summary>
        /// Pushes a full client state to every player index below PlayerCount, then forces a widget
        /// refresh in FOLLOWING mode without recording positions.
        /// </summary>
        protected override void RefreshPlayers()
        {
            for (int i = 0; i < PlayerCount; i++)
                SceneContext.GenericServersideClientStateManager.SendFullState(Players[i].Guid);

            SceneContext.ServerUI.SetPreviousWidgetMode(AvatarWidgetMode.FOLLOWING);
            SceneContext.ServerUI.RefreshPlayersWidgets(shouldRecordPositions: false, forceRefresh: true, skipSpeedEffect: false);
        }

        protected override List<PlayerData> GetOrderedPlayerData(List<PlayerData> data)
        {
            return data.OrderBy(d => d.CrownsCount).ThenBy(d => d.Guid).ToList();
        }
        /// <summary>
        /// Only the pressing guid is checked against m_LastGuidPlayer, not against the current
        /// holder. That guid's UI is cleared before the next holder is chosen.
        /// </summary>
        private void OnButtonDownMessage(PassButtonDownMessageEvent e)
        {
            if (e.PlayerGuid != m_LastGuidPlayer)
            {
                m_LastGuidPlayer = e.PlayerGuid;
                PassSceneContext.PlayerManager.UpdateClientState(e.PlayerGuid, UIClientStates.EMPTY);
                // If the holder is not found in RemainingPlayers, currentIndex stays 0 and the
                // bomb goes to index 1.
                int currentIndex = 0;

                for (int i = 0; i < RemainingPlayers.Count; i++)
                {
                    if (RemainingPlayers[i].Guid == HoldingPlayer.Guid)
                    {
                        currentIndex = i;
                        break;
                    }
                }
                // With fewer than two remaining players there is nobody to pass the bomb to.
                if (RemainingPlayers.Count < 2)
                    return;
                PassPlayer nextPlayer = null;

                // Turning the direction at the ends keeps currentIndex inside the list.
                if (currentIndex == 0)
                {
                    // start of list
                    m_Direction = 1;
                }
                else if (currentIndex == RemainingPlayers.Count - 1)
                {
                    // end of list
                    m_Direction = -1;
                }
                // Example with three players: a holder at index 1 with direction 1 passes to index
                // 2. The next pass from index 2 flips the direction to -1 and goes back to index
                // 1.
                currentIndex += m_Direction;
                nextPlayer = RemainingPlayers[currentIndex];
                HoldingPlayer.PassBomb(nextPlayer);
            }
        }

        /// <summary>
        /// Only a player already in PASSING_BOMB is touched, and ChangeState is called with that
        /// same state again.
        /// </summary>
        private void OnButtonUpMessage(PassButtonUpMessageEvent e)
        {
            var player = e.PlayerGuid;
            if (GetPlayerFromGuid(player).CurrentState == PassPlayer.EPlayerState.PASSING_BOMB)
            {
                GetPlayerFromGuid(player).ChangeState(PassPlayer.EPlayerState.PASSING_BOMB);
            }
        }

        /// <summary>
        /// Clearing m_LastGuidPlayer lets the first press after an explosion be accepted even from
        /// the previous guid. A holder mismatch is only logged, and removal goes by the event's
        /// guid.
        /// </summary>
        public void OnBombExploded(PassBombExplodedEvent e)
        {
            m_LastGuidPlayer = string.Empty;
            if (HoldingPlayer.PlayerData.Guid != e.PlayerGuid)
            {
                Debug.GameLog("Holding Player: " + HoldingPlayer.PlayerData.Guid + "should be same as exploded player:" + e.PlayerGuid);
            }
            // Removing the player shrinks the list that later passes walk, so the bounce points
            // move inward.
            RemainingPlayers.Remove(GetPlayerFromGuid<PassPlayer>(e.PlayerGuid));
            // Every player in Players is visited, including ones eliminated earlier. The exploded
            // guid loses, and all others go through ShowPlayerWinning.
            foreach (PassPlayer player in Players)
            {
                if (player.Guid != e.PlayerGuid)
                {
                    ShowPlayerWinning(player);
                }
                else
                {
                    ShowPlayerLosing(player);
                }
            }
        }

        private void ShowPlayerWinning(PassPlayer player)
        {
            // Survivors change state only on the last bomb. Players already in LOSE from an
            // earlier explosion keep that state and their counter stays hidden.
            if (PassSceneContext.SpecificGameState.IsLastBomb)
            {
                if (player.CurrentState != PassPlayer.EPlayerState.LOSE)
                {
                    player.ChangeState(PassPlayer.EPlayerState.WAIT_FOR_RESULT);
                    player.EnableCoinCounter(true);
                }
            }
        }

        private void ShowPlayerLosing(PassPlayer player)
        {
            player.ChangeState(PassPlayer.EPlayerState.LOSE);
            player.EnableCoinCounter(false);
        }
    }
}
