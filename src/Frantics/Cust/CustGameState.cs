using System.Collections;
using Frantics.Core;
using Frantics.UIServer;
using Frantics.PlayerComponents;
using GalvoNor;
using LansaRex;
using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Server-side state machine of the lobby: players join and customise their avatars, the host
    /// picks a game pack on the selection screens, and once every player is done the session of
    /// that pack starts.
    /// </summary>
    public class CustGameState : GameStateBase, ICustSceneContextInjector
    {
        public enum EGameState : byte
        {
            /// <summary>
            /// Starts at 9, after the generic states, in the same byte-sized id space.
            /// </summary>
            Lobby = 9,
            StartSession
        }

        #region Fields

        /// <summary>
        /// Short pause between the phones turning to the TV and the first level loading.
        /// </summary>
        [SerializeField]
        private float m_StartSessionDelay = 0.5f;

        private GameSelection m_GameSelection;
        private bool m_StartRequested;
        private bool m_IsSessionStarting;

        #endregion

        #region Properties

        public CustSceneContext Cust { get; set; }

        /// <summary>
        /// True while the first-time slides cover the lobby; the slides clear it when they close.
        /// </summary>
        public bool ShowingHelpUI { get; set; }

        public bool HasGameSelection
        {
            get { return m_GameSelection != null; }
        }

        public GameSelection GameSelection
        {
            get { return m_GameSelection; }
        }

        public bool IsSessionStarting
        {
            get { return m_IsSessionStarting; }
        }

        /// <summary>
        /// A pack is chosen, every player is done customising and no overlay covers the TV.
        /// </summary>
        public bool CanStartSession
        {
            get
            {
                return HasGameSelection && !m_IsSessionStarting && !ShowingHelpUI && Cust.CustPlayerManager.AllPlayersFinished;
            }
        }

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            CreateCoroutineState(EGameState.Lobby, OnUpdateLobby, OnEnterLobby, null);
            CreateCoroutineState(EGameState.StartSession, null, OnEnterStartSession, null);

            KNEvents.Instance.AddListener<EverybodyReadyEvent>(OnEverybodyReady);

            m_PlayerManager.OnPlayerAdded += OnPlayerCountChanged;
            m_PlayerManager.OnPlayerRemoved += OnPlayerCountChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<EverybodyReadyEvent>(OnEverybodyReady);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The pack chosen on the selection screens. The session starts at once when every player
        /// is ready, otherwise as soon as the last one is.
        /// </summary>
        public void SelectMinigames(GameSelection selection)
        {
            D.GameLog("Cust: pack chosen: " + selection.Title + " (" + selection.Mode + "): " + selection);

            m_GameSelection = selection;
            m_StartRequested = true;

            Cust.CustServerUI.SetGameSelected(selection);
            Cust.CustServerUI.ShowMinigamePicker(false, true);
            RefreshLobbyUI();

            TryStartSession();
        }

        /// <summary>
        /// Called by the player manager whenever the players' progress or the overlays change.
        /// </summary>
        public void OnPlayersLimitsChanged()
        {
            if (!ShowingHelpUI && !m_IsSessionStarting)
            {
                Cust.CustPlayerManager.SetAllClientStates();
            }

            if (m_StartRequested)
            {
                TryStartSession();
            }
        }

        #endregion

        #region States

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            ChangeState(EGameState.Lobby);
        }

        private IEnumerator OnEnterLobby(FSMState fromState)
        {
            bool backFromSession = FlowManager.Instance.GameSelection != null;
            m_GameSelection = null;
            m_StartRequested = false;

            RefreshLobbyUI();

            if (!backFromSession)
            {
                yield return StartCoroutine(Cust.CustServerUI.PlayIntroTitleAnimation());
            }
            else if (ServerPrefs.Instance.FirstTimeEndSlidesShown == 0)
            {
                // The closing slides of the first session; they clear ShowingHelpUI when closed.
                ServerPrefs.Instance.FirstTimeEndSlidesShown++;
                ServerPrefs.Instance.Save();

                ShowingHelpUI = true;
                Cust.CustServerUI.ShowFirstTimeEnd(0);

                while (ShowingHelpUI)
                {
                    yield return null;
                }
            }

            // The options open from the lobby on.
            UIOptions.Instance.DisableOption = false;

            // No pack yet, so the picker can't be closed until one is chosen.
            Cust.CustServerUI.ShowMinigamePicker(true, false);

            D.GameLog("Cust: lobby open, " + m_PlayerManager.PlayerCount + " players, choose a pack");
        }

        /// <summary>
        /// The host's shortcuts while the lobby shows: triangle changes the pack, square opens the
        /// help and cross plays the chosen pack.
        /// </summary>
        private void OnUpdateLobby()
        {
            CustServerUI ui = Cust.CustServerUI;
            if (ui.IsPickerVisible || ui.UIHelp.IsVisible || ShowingHelpUI)
            {
                return;
            }

            if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_TRIANGLE))
            {
                ui.ShowMinigamePicker(true, true);
            }
            else if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_SQUARE))
            {
                ui.ShowHelp();
            }
            else if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_X) && HasGameSelection)
            {
                m_StartRequested = true;
                TryStartSession();
            }
        }

        private IEnumerator OnEnterStartSession(FSMState fromState)
        {
            m_IsSessionStarting = true;
            // The players are the ones who are ready now: a phone joining meanwhile would enter the session without an avatar.
            MyNetworkManager.Instance.SignInPlayersEnabled = false;

            D.GameLog("Cust: everybody is ready, starting the session with " + m_PlayerManager.PlayerCount + " players");

            Cust.CustPlayerManager.SetSessionStarting();
            Cust.CustServerUI.SetShortcutsVisible(false);

            yield return new WaitForSeconds(m_StartSessionDelay);

            FlowManager.Instance.StartSession(m_GameSelection);
        }

        #endregion

        #region Private Methods

        private void TryStartSession()
        {
            if (!Equals(CurrentState, EGameState.Lobby))
            {
                return;
            }

            if (CanStartSession)
            {
                m_StartRequested = false;
                ChangeState(EGameState.StartSession);
            }
        }

        /// <summary>
        /// A phone's everybody-ready: with a pack chosen it asks for the start, without one it opens
        /// the picker on the TV.
        /// </summary>
        private void OnEverybodyReady(EverybodyReadyEvent e)
        {
            if (!Equals(CurrentState, EGameState.Lobby))
            {
                return;
            }

            D.GameLog("Cust: " + e.PlayerGuid + " says everybody is ready");

            if (HasGameSelection)
            {
                m_StartRequested = true;
                TryStartSession();
            }
            else if (!Cust.CustServerUI.IsPickerVisible)
            {
                Cust.CustServerUI.ShowMinigamePicker(true, false);
            }
        }

        private void OnPlayerCountChanged(ServerPlayer player)
        {
            if (!Cust.CustServerUI.IsPickerVisible)
            {
                RefreshLobbyUI();
            }
        }

        /// <summary>
        /// With players the world canvas and the pack header show; with nobody the logo shows.
        /// </summary>
        private void RefreshLobbyUI()
        {
            int playerCount = m_PlayerManager.PlayerCount;

            Cust.CustPlayerManager.EnableWorldCanvas(playerCount > 0);
            Cust.CustServerUI.ShowGameInfo(HasGameSelection && playerCount > 0, playerCount == 0);
        }

        #endregion
    }
}
