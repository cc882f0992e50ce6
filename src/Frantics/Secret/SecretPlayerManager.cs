/*
 * Manages Secret players that are carried over from the previous scene instead of being spawned
 * fresh. Initialise takes the handed-off avatar views and widgets, and InitializePlayer moves each
 * player onto its avatar and re-parents the avatar under it. The class also forwards gyro messages
 * into movement and writes a player's mission details into its client state. Player order is by
 * crowns, and RefreshPlayers resends full client state to every player before redrawing the
 * widgets.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;
using Frantics.Avatars;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.UIServer;

namespace Frantics.Secret
{
    public class SecretPlayerManager : ServerPlayerManager
    {
        /// <summary>
        /// Keyed by player Guid and filled in Initialise from the scene hand-off.
        /// </summary>
        private Dictionary<string, PlayerAvatarView> m_WalkAvatars;
        private Dictionary<string, PlayerAvatarWidget> m_WalkAvatarWidgets;

        protected override void Awake()
        {
            base.Awake();
            KNEvents.Instance.AddListener<SecretGyroAxisMessageEvent>( OnGyroAxisMessage );
        }

        public override void Initialise()
        {
            // Taken before base.Initialise so both dictionaries are ready by the time players are
            // initialised.
            AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();
            m_WalkAvatars = handOffInfo.AvatarViews;
            m_WalkAvatarWidgets = handOffInfo.AvatarWidgets;

            base.Initialise();
        }

        protected override void AddedOrRestoredPlayer( string guid )
        {
            base.AddedOrRestoredPlayer( guid );
            ( (SecretGameState) SceneContext.GameState ).PlayerConnected( guid );
        }

        protected override void InitializePlayer( ServerPlayer player, int playerIndex, PlayerData data, BaseClientState clientState )
        {
            // The indexer throws KeyNotFoundException if a player's Guid was not part of the
            // hand-off.
            PlayerAvatarView playerAvatarView = m_WalkAvatars[ data.Guid ];
            PlayerAvatarWidget playerAvatarWidget = m_WalkAvatarWidgets[ data.Guid ];

            player.transform.position = playerAvatarView.transform.position;
            player.transform.rotation = playerAvatarView.transform.rotation;
            // Passing true keeps the avatar where it is in the world, which the two lines above
            // already made the player's own pose.
            playerAvatarView.transform.SetParent( player.transform, true );

            player.Initialize( playerIndex, playerAvatarView, playerAvatarWidget, data.Guid, SceneContext.ServerUI.AvatarsPanel, clientState, true );

            // Called once for each player initialised.
            FlowManager.Instance.HandOffCompleted();
        }

        public void SetCurrentMission( string receivingPlayerGuid, string targetPlayerGuid, SecretMissionManager.SecretMissionTypes missionType )
        {
            SecretPlayer player = (SecretPlayer) GetPlayerFromGuid( receivingPlayerGuid );

            player.ClientState.TargetPlayerGuid = targetPlayerGuid;
            player.ClientState.MissionType = (int) missionType;

            // Only the level name of the next non-intermezzo level goes into the client state.
            var NextGame = FlowManager.Instance.GetNextNonItermezzoLevel( false );
            player.ClientState.NextGameName = NextGame.LevelName;
            player.ClientState.PlayImportantClientVOOnServer = FranticsSettings.FlowConfig.PlayImportantClientVOOnServer;
        }

        private void OnGyroAxisMessage( SecretGyroAxisMessageEvent e )
        {
            UpdateMovementForID( e.PlayerGuid, e.Message );
        }

        protected override List<PlayerData> GetOrderedPlayerData( List<PlayerData> data )
        {
            // Most crowns come first, and ties are broken by Guid in descending order so the
            // result is repeatable. Example: crowns 2, 5, 5 put the two 5s first, the larger Guid
            // ahead.
            return data.OrderByDescending( d => d.CrownsCount ).ThenByDescending( d => d.Guid ).ToList();
        }

        protected override void RefreshPlayers()
        {
            for( int i = 0; i < PlayerCount; i++ )
            {
                // Pushes the full client state to every player before the widgets are refreshed.
                SceneContext.GenericServersideClientStateManager.SendFullState( Players[ i ].Guid );
            }

            SceneContext.ServerUI.SetPreviousWidgetMode( AvatarWidgetMode.FOLLOWING );
            // Whoever is at the left must go to the front and the view forced to show it already sorted like this
            SceneContext.ServerUI.RefreshPlayersWidgets( false, true, false );
        }
    }
}
