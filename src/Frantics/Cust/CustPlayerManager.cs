using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Server player list of the lobby. Every player arrives in a crate that falls onto its spot;
    /// the phone's customisation steps (selfie, animal, name, shakes) drive the crate and the
    /// avatar, and a player is finished once the data is in and the crate is open.
    /// </summary>
    public class CustPlayerManager : ServerPlayerManager, ICustSceneContextInjector
    {
        #region Fields

        [SerializeField]
        private GameObject m_CratePrefab;
        /// <summary>
        /// Resting points of the crates, one per seat. Seats beyond the list are placed in a row
        /// to the right of the last spot (or of this object), m_CrateSpacing apart.
        /// </summary>
        [SerializeField]
        private Transform[] m_CrateSpots = new Transform[0];
        [SerializeField]
        private float m_CrateSpacing = 2.5f;

        [SerializeField]
        private Vector3 m_LoadingWidgetFollowOffset = new Vector3(0f, 2.5f, 0f);
        [SerializeField]
        private Vector3 m_TallBoxLoadingWidgetFollowOffset = new Vector3(0f, 3.5f, 0f);

        [SerializeField]
        private Canvas m_WorldCanvas;
        [SerializeField]
        private CustShortcutsController m_ShortcutsController;

        // Seat index of each player's crate.
        private Dictionary<string, int> m_CrateSeats = new Dictionary<string, int>();
        private HashSet<string> m_PhotoTaken = new HashSet<string>();
        private HashSet<string> m_AvatarDataReceived = new HashSet<string>();

        #endregion

        #region Properties

        public CustSceneContext Cust { get; set; }

        /// <summary>
        /// True when at least one player is in the lobby and every player has sent the avatar data
        /// and opened the crate.
        /// </summary>
        public bool AllPlayersFinished
        {
            get
            {
                return PlayerCount > 0 && Players.TrueForAll(p => IsPlayerFinished((CustPlayer)p));
            }
        }

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<PhotoTakenEvent>(OnPhotoTaken);
            KNEvents.Instance.AddListener<AvatarSelectedEvent>(OnAvatarSelected);
            KNEvents.Instance.AddListener<AvatarDataEvent>(OnAvatarData);
            KNEvents.Instance.AddListener<CustomizeAvatarEvent>(OnCustomizeAvatar);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<PhotoTakenEvent>(OnPhotoTaken);
            KNEvents.Instance.RemoveListener<AvatarSelectedEvent>(OnAvatarSelected);
            KNEvents.Instance.RemoveListener<AvatarDataEvent>(OnAvatarData);
            KNEvents.Instance.RemoveListener<CustomizeAvatarEvent>(OnCustomizeAvatar);
        }

        #endregion

        #region Public Methods

        public GameObject GetCratePrefab()
        {
            return m_CratePrefab;
        }

        /// <summary>
        /// Where the loading widget floats above the player; a tall crate needs a higher widget.
        /// </summary>
        public Vector3 GetLoadingWidgetFollowOffset(CustPlayer player)
        {
            if (player.Box != null && player.Box.IsTallBox)
            {
                return m_TallBoxLoadingWidgetFollowOffset;
            }

            return m_LoadingWidgetFollowOffset;
        }

        public void EnableWorldCanvas(bool enable)
        {
            if (m_WorldCanvas != null)
            {
                m_WorldCanvas.enabled = enable;
            }
        }

        public bool IsPlayerFinished(CustPlayer player)
        {
            return m_AvatarDataReceived.Contains(player.Guid) && (player.Box == null || player.Box.DoorExploded);
        }

        /// <summary>
        /// Re-checks whether the session can start with the players there are now: the play
        /// shortcut on the TV, the everybody-ready button on the phones and the lobby message follow
        /// it. A pending start goes ahead once it is possible.
        /// </summary>
        public void UpdateNeededPlayersLimits()
        {
            CustGameState gameState = Cust.CustGameState;
            bool helpVisible = gameState.ShowingHelpUI || (Cust.CustServerUI != null && Cust.CustServerUI.UIHelp != null && Cust.CustServerUI.UIHelp.IsVisible);
            bool allFinished = AllPlayersFinished;

            if (m_ShortcutsController != null)
            {
                m_ShortcutsController.PlayButtonEnabled = allFinished && gameState.HasGameSelection && !helpVisible;
            }

            // The phones may confirm only when everybody is done and no overlay covers the TV.
            ForEach<CustPlayer>(p =>
            {
                p.ClientState.ActionButtonInteractable = allFinished && !helpVisible;
            });

            if (Cust.CustServerUI != null && Cust.CustServerUI.isActiveAndEnabled)
            {
                Cust.CustServerUI.UpdateMessage(PlayerCount == 0 ? "GEN_Connect".NapLocalized() : string.Empty);
            }

            gameState.OnPlayersLimitsChanged();
        }

        /// <summary>
        /// Sends every phone to the screen of its customisation step.
        /// </summary>
        public void SetAllClientStates()
        {
            ForEach<CustPlayer>(SetClientState);
        }

        /// <summary>
        /// The session is starting: the phones look at the TV and stop reporting shakes.
        /// </summary>
        public void SetSessionStarting()
        {
            ForEach<CustPlayer>(p =>
            {
                p.ClientState.ShakingDisabled = true;
                p.ClientState.ActionButtonInteractable = false;
            });
            UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
        }

        #endregion

        #region Players

        public override void AddPlayer(string guid)
        {
            base.AddPlayer(guid);

            CustPlayer player = GetPlayerFromGuid(guid) as CustPlayer;
            if (player == null || m_CrateSeats.ContainsKey(guid))
            {
                return;
            }

            SpawnCrate(player);
            player.CreateLoadingWidget();

            // A new player may have taken an avatar that others could still pick.
            ClientStatesManager.UpdateAllClients<BaseClientState>(s => s.ClaimedAvatars = MyNetworkManager.Instance.ClaimedActiveAvatars);

            // A player coming back to the lobby after a session has the data already.
            if (player.PlayerData.HasAllData && player.PlayerData.PhotoData != null)
            {
                m_AvatarDataReceived.Add(guid);
                player.ClientState.HasCustomized = true;
            }

            D.GameLog("Cust: " + player.PlayerData.PlayerName + " (" + guid + ") arrives in a crate, seat " + m_CrateSeats[guid]);

            SetClientState(player);
            UpdateNeededPlayersLimits();
        }

        /// <summary>
        /// In the lobby a leaving player gives the avatar back, so that others can pick it.
        /// </summary>
        protected override void RemovePlayer(string guid)
        {
            ServerPlayer player = GetPlayerFromGuid(guid);
            if (MyNetworkManager.Instance.SignInPlayersEnabled && player != null)
            {
                MakeAvatarAvailableAgain(player);
            }

            base.RemovePlayer(guid);

            UpdateNeededPlayersLimits();
        }

        public override void DestroyPlayer(ServerPlayer player)
        {
            m_CrateSeats.Remove(player.Guid);
            m_PhotoTaken.Remove(player.Guid);
            m_AvatarDataReceived.Remove(player.Guid);

            base.DestroyPlayer(player);
        }

        #endregion

        #region Private Methods

        private void SpawnCrate(CustPlayer player)
        {
            int seat = 0;
            while (m_CrateSeats.ContainsValue(seat))
            {
                seat++;
            }
            m_CrateSeats[player.Guid] = seat;

            Vector3 position;
            Quaternion rotation;
            if (seat < m_CrateSpots.Length)
            {
                position = m_CrateSpots[seat].position;
                rotation = m_CrateSpots[seat].rotation;
            }
            else
            {
                Transform origin = m_CrateSpots.Length > 0 ? m_CrateSpots[m_CrateSpots.Length - 1] : cachedTransform;
                int extra = m_CrateSpots.Length > 0 ? seat - m_CrateSpots.Length + 1 : seat;
                position = origin.position + Vector3.right * m_CrateSpacing * extra;
                rotation = origin.rotation;
            }

            // The crate waits its delay above the spot, then falls onto it.
            player.SpawnBox(position, rotation);
            player.Box.SetFalling();
        }

        /// <summary>
        /// Only a change of step is set: the state compares its boxed UI state by reference, so
        /// setting the same step again sends it again and the phone restarts that step's screens.
        /// </summary>
        private void SetClientState(CustPlayer player)
        {
            System.Enum state = IsPlayerFinished(player) ? (System.Enum)CustUIClientStates.FINISHED : CustUIClientStates.CUSTOMIZE_AVATAR;
            if (!Equals(player.ClientState.UIState, state))
            {
                UpdateClientState(player.Guid, state);
            }
        }

        private void OnPhotoTaken(PhotoTakenEvent e)
        {
            CustPlayer player = GetPlayerFromGuid(e.PlayerGuid) as CustPlayer;
            if (player == null)
            {
                return;
            }

            D.GameLog("Cust: " + player.PlayerData.PlayerName + " took the selfie");
            m_PhotoTaken.Add(e.PlayerGuid);

            if (player.Box != null)
            {
                player.Box.SelfieBlitz();
            }

            // The phone analyses the selfie and then shows the animal it gave: a free one, at random.
            if (player.PlayerData.AvatarId == PlayerData.NO_AVATAR_ID)
            {
                List<int> free = Enumerable.Range(0, AvatarDistributor.Instance.Avatars.Length)
                    .Where(id => !MyNetworkManager.Instance.GetPlayers(true, false).Any(d => d.AvatarId == id)).ToList();
                if (free.Count > 0)
                {
                    GiveAvatar(player, free[UnityEngine.Random.Range(0, free.Count)]);
                }
            }
        }

        /// <summary>
        /// An animal is granted when no other player present holds it; the avatar is rebuilt as the
        /// new animal and every phone learns which animals are taken.
        /// </summary>
        private void OnAvatarSelected(AvatarSelectedEvent e)
        {
            CustPlayer player = GetPlayerFromGuid(e.PlayerGuid) as CustPlayer;
            if (player == null)
            {
                return;
            }

            int avatarId = e.Message.AvatarId;
            bool taken = MyNetworkManager.Instance.GetPlayers(true, false).Any(d => d.Guid != e.PlayerGuid && d.AvatarId == avatarId);

            player.ClientState.AvatarSelectionValid = !taken;
            if (taken)
            {
                D.GameLog("Cust: " + player.PlayerData.PlayerName + " can't have avatar " + avatarId + ", it is taken");
                return;
            }

            GiveAvatar(player, avatarId);
        }

        /// <summary>
        /// The player becomes the animal: its avatar is rebuilt, and every phone learns which animals are taken.
        /// </summary>
        private void GiveAvatar(CustPlayer player, int avatarId)
        {
            if (player.PlayerData.AvatarId != avatarId)
            {
                player.PlayerData.AvatarId = avatarId;
                player.RecreateAvatarView(SceneContext.ServerUI.AvatarsPanel);
                // Hidden while the crate is still closed.
                if (player.AvatarView != null)
                {
                    player.AvatarView.EnableAllRenderers(player.Box == null || player.Box.DoorExploded);
                }
            }

            D.GameLog("Cust: " + player.PlayerData.PlayerName + " picked avatar " + avatarId);

            ClientStatesManager.UpdateAllClients<BaseClientState>(s => s.ClaimedAvatars = MyNetworkManager.Instance.ClaimedActiveAvatars);
        }

        private void OnAvatarData(AvatarDataEvent e)
        {
            CustPlayer player = GetPlayerFromGuid(e.PlayerGuid) as CustPlayer;
            if (player == null)
            {
                return;
            }

            if (e.Message.PhotoData != null && e.Message.PhotoData.Length > 0)
            {
                player.PlayerData.PhotoData = e.Message.PhotoData;
            }

            if (!string.IsNullOrEmpty(e.Message.Name))
            {
                player.PlayerData.PlayerName = e.Message.Name;
            }

            m_AvatarDataReceived.Add(e.PlayerGuid);
            player.ClientState.HasCustomized = true;

            D.GameLog("Cust: " + player.PlayerData.PlayerName + " confirmed the avatar");

            SetClientState(player);
            UpdateNeededPlayersLimits();
        }

        /// <summary>
        /// Each shake rattles the crate; once the avatar data is in, the shakes count down to the
        /// crate opening. Shakes after that re-roll the avatar's props.
        /// </summary>
        private void OnCustomizeAvatar(CustomizeAvatarEvent e)
        {
            CustPlayer player = GetPlayerFromGuid(e.PlayerGuid) as CustPlayer;
            if (player == null || Cust.CustGameState.IsSessionStarting)
            {
                return;
            }

            if (player.Box != null && !player.Box.DoorExploded)
            {
                player.Box.Shake();

                if (!m_AvatarDataReceived.Contains(e.PlayerGuid))
                {
                    return;
                }

                player.Box.ShakesLeftToBreak--;
                if (player.Box.ShakesLeftToBreak <= 0)
                {
                    player.OpenCrate();
                    if (player.AvatarView != null)
                    {
                        player.AvatarView.EnableAllRenderers(true);
                    }

                    D.GameLog("Cust: " + player.PlayerData.PlayerName + " is out of the crate");

                    SetClientState(player);
                    UpdateNeededPlayersLimits();
                }
            }
            else
            {
                player.RandomizeProps();
                player.Shake();
            }
        }

        #endregion
    }
}
