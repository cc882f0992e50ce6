/*
 * Player manager for the BC auction that reuses the avatars from the preceding walk scene.
 * Initialise takes the avatar views and widgets from the scene hand-off, keyed by player GUID, and
 * then runs the base initialisation. Each player is placed at its avatar's pose, and the avatar is
 * reparented under that player's visuals. Refreshing sends each client its full state and restores
 * following widgets. Widget offsets and the crowns display mode are fixed values.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Core;
using Frantics.UIClient;
using Frantics.Avatars;

namespace Frantics.Auction {
    public class AuctionBCPlayerManager : AuctionPlayerManager
    {
        private Dictionary<string, PlayerAvatarView> m_WalkAvatars;
        private Dictionary<string, PlayerAvatarWidget> m_WalkAvatarWidgets;

        public override void Initialise()
        {
            // The dictionaries are filled before base.Initialise so they are ready when
            // InitializePlayer looks up avatars by GUID.
            AdditiveHandOffInfo info = FlowManager.Instance.HandOffActiveScene();
            m_WalkAvatars = info.AvatarViews;
            m_WalkAvatarWidgets = info.AvatarWidgets;
            base.Initialise();
        }
        
        protected override void InitializePlayer(ServerPlayer player, int playerIndex, PlayerData data, BaseClientState clientState)
        {
            // The indexer throws KeyNotFoundException if a player's GUID has no walk avatar or
            // widget.
            PlayerAvatarView avatar = m_WalkAvatars[data.Guid];
            PlayerAvatarWidget avatarWidget = m_WalkAvatarWidgets[data.Guid];
            
            player.transform.position = avatar.transform.position;
            player.transform.rotation = avatar.transform.rotation;
            // worldPositionStays keeps the avatar where it stands while it becomes a child of the
            // player's visuals.
            avatar.transform.SetParent(player.VisualsRoot, true);

            player.Initialize(playerIndex, avatar, avatarWidget, data.Guid, SceneContext.ServerUI.AvatarsPanel, clientState, true);

            player.AvatarWidget.cachedGameObject.SetActive(true);

            // Called once for each initialized player.
            FlowManager.Instance.HandOffCompleted();
        }
        
        protected override void RefreshPlayers()
        {
            for(int i = 0; i < PlayerCount; i++)
            {
                SceneContext.GenericServersideClientStateManager.SendFullState(Players[i].Guid);
            }

            SceneContext.ServerUI.SetPreviousWidgetMode(AvatarWidgetMode.FOLLOWING);
            SceneContext.ServerUI.RefreshPlayersWidgets(false, true, false);
        }

        public override Vector2 GetAvatarWidgetOffset()
        {
            return new Vector2(-120, -24F);
        }

        public override Vector2 GetCoinsSpentWidgetOffset()
        {
            // With the avatar offset of (-120,-24), the coins widget sits at (0,-46).
            return GetAvatarWidgetOffset() + new Vector2(120, -22);
        }

        public override DisplayMode GetAvatarWidgetDisplayMode() {
            return DisplayMode.Crowns;
        }
    }
}
