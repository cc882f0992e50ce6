/*
 * Serves as a base for player components. It injects the scene context, caches the required
 * ServerPlayer in Awake and that player's avatar view in Start, and tracks an active flag whose
 * changes go to OnSetActive.
 */
using UnityEngine;
using Frantics.Core;
using Frantics.Avatars;
using GalvoNor;

namespace Frantics.PlayerComponents
{
    [RequireComponent(typeof(ServerPlayer))]
    public class PlayerBaseComponent : BaseGameObject, ISceneContextInjector
    {
        public ServerSceneContext SceneContext { get; set; }
        protected bool b_Active;
        public bool Active { get { return b_Active; } }

        protected ServerPlayer m_ServerPlayer;
        protected PlayerAvatarView m_AvatarView;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            m_ServerPlayer = GetComponent<ServerPlayer>();
        }

        protected override void Start()
        {
            base.Start();
            // Read once in Start, so the player's AvatarView must be set by then; later changes
            // are not seen.
            m_AvatarView = m_ServerPlayer.AvatarView;
        }

        public virtual void SetActive(bool active)
        {
            // Repeated calls with the same state never reach OnSetActive.
            if (b_Active == active)
            {
                return;
            }

            b_Active = active;
            OnSetActive();
        }

        protected virtual void OnSetActive()
        {
        }
    }
}
