/*
 * Server-side GTBasic player with two FSM states, idle and free moving. Awake binds the scene
 * context and creates both states. Once the player is initialised, it listens for its own button
 * presses by Guid and enters free moving. Entering free moving sets the action button in the
 * synced client state and turns movement on.
 */
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using System;
using UnityEngine;

namespace Frantics.GTBasic
{
    public partial class GTBasicPlayer : ServerPlayer, IGTBasicSceneContextInjector
    {
        public enum EPlayerState
        {
            IDLE = 3,
            FREE_MOVING = 4
        }

        public GTBasicServerSceneContext GTBasicSceneContext { get; set; }

        /// <summary>
        /// The cast throws unless BaseClientState is a GTBasicClientState, which is the type
        /// CreateSyncState returns.
        /// </summary>
        public GTBasicClientState ClientState { get { return (GTBasicClientState)BaseClientState; } }

        FSMState m_IdleState;
        FSMState m_FreeMovingState;

        public override BaseClientState CreateSyncState()
        {
            return new GTBasicClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_IdleState = CreateState(EPlayerState.IDLE, OnIdleUpdate, OnIdleEnter);
            m_FreeMovingState = CreateState(EPlayerState.FREE_MOVING, null, OnFreeMovingEnter);
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            SceneContext.PlayerManager.AddListenerForButtonDown(Guid, OnPlayerButtonDownEvent);

            // Relies on m_FreeMovingState having been created in Awake.
            ChangeState(m_FreeMovingState);
        }

        void OnIdleEnter(FSMState fromState)
        {

        }

        void OnIdleUpdate()
        {

        }

        void OnFreeMovingEnter(FSMState fromState)
        {
            ClientState.UIState = UIClientStates.ACTION_BUTTON;
            m_PlayerMovementController.SetActive(true);
        }
    }
}
