using Frantics.Core;
using Frantics.UIClient;
using Frantics.Wrapper;
using GalvoNor;
using UnityEngine;
using UnityEngine.Events;

namespace Frantics.Walk
{
    /// <summary>
    /// Client UI for Walk game. Handles selections of minigames.
    /// </summary>
    public class WalkClientUI
        : UIClientGameSpecific
        , IWalkClientSceneContextInjector
    {
        /// <summary>
        /// The game list ui.
        /// </summary>
        [SerializeField]
        private WalkClientEnabledGamesUI m_GameListUI = null;

        /// <summary>
        /// The ready ui.
        /// </summary>
        [SerializeField]
        private WalkClientReadyUI m_ReadyUI = null;

        /// <summary>
        /// The tactical ui.
        /// </summary>
        [SerializeField]
        private WalkClientTacticalUI m_TacticalUI = null;

        [SerializeField]
        private Sprite m_DefaultGameIcon = null;

        /// <summary>
        /// Backing client scene context.
        /// </summary>
        public WalkClientSceneContext WalkClientSceneContext { get; set; }

        /// <summary>
        /// Awake call.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Must run before any handler uses WalkClientSceneContext; a missing context leaves it
            // null and the send calls throw.
            WalkClientSceneContextInjector.Inject(this, gameObject);

            // Disable game list, will reenable when entering the game list state.
            m_GameListUI.gameObject.SetActive(false);
            m_GameListUI.OnMinigameSelected += OnMinigameSelected;

            // Ready ui
            m_ReadyUI.gameObject.SetActive(false);

            // Tactical ui
            m_TacticalUI.gameObject.SetActive(false);
            // Only the tactical panel's ready is wired here; the ready panel's OnPlayerReady is
            // not subscribed in this class.
            m_TacticalUI.OnPlayerReady += OnPlayerReady;

            // Both states are registered in Awake so they exist before the first state sync
            // arrives.
            CreateState(WalkUIClientStates.SHOW_GAMELIST, null, OnEnterGameListState, OnExitGameListState);
            CreateState(WalkUIClientStates.SHOW_TACTICAL, null, OnTacticalState, OnExitTacticalState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The serialized reference may already be destroyed during teardown, hence the check.
            if (m_GameListUI != null)
            {
                m_GameListUI.OnMinigameSelected -= OnMinigameSelected;
            }
        }

        private void OnMinigameSelected(byte gameId, byte mode)
        {
            WalkClientSceneContext.Networking.SendSelectedGameId(gameId, mode);
        }

        private void OnPlayerReady()
        {
            WalkClientSceneContext.Networking.SendReady();
        }

        private void OnEnterGameListState(FSMState fromState)
        {
            WalkClientState castState = (WalkClientState)m_ClientState;

            // Show gamelist
            m_GameListUI.gameObject.SetActive(true);

            // Set the local player on the game list
            m_GameListUI.SetPlayer(PlayerData.LocalData);

            // Uses the enabled ids synced from the host, not the local list created in the state's
            // constructor.
            m_GameListUI.SetGameIds(castState.EnabledGamesIds);
        }

        private void OnExitGameListState(FSMState toState)
        {
            // Hide gamelist
            m_GameListUI.gameObject.SetActive(false);
        }

        private void OnTacticalState(FSMState fromState)
        {
            // Built before activation because WalkClientTacticalUI reads the tip in its OnEnable.
            m_TacticalUI.FoxTacticalTip = new TacticalAdvice(((WalkClientState)m_ClientState).TacticalGameKey, ((WalkClientState)m_ClientState).OtherPlayerGuid);

            m_TacticalUI.gameObject.SetActive(true);
        }

        private void OnExitTacticalState(FSMState toState)
        {
            m_TacticalUI.gameObject.SetActive(false);
        }
    }
}
