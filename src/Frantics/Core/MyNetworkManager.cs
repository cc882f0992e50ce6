using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Avatars;
using Frantics.Networking;
using Frantics.PELLERIXGameAnalytics;
using GalvoNor;
using LansaRex;
using LansaRex.Build;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Frantics.Core
{
    /// <summary>
    /// The LAN session: the TV is the server, every phone a client that joins it.
    /// TV: listens for phones, keeps one PlayerData per player (phones and AI players, children of
    /// this object), tells the phones about every player, the levels to load and the TV's pause and
    /// background state. A phone that leaves in the lobby is removed; one that leaves during a session
    /// stays in the game and the AI plays for it until it comes back.
    /// Phone: connects to the TV, loads the levels the TV has loaded, joins with its PlayerData and
    /// keeps a copy of every player's data.
    /// Handshake: connect → TV sends LevelsMessage → phone loads those levels → phone sends
    /// PlayerDataMessage2 → TV adds the player (OnPlayerAdded) and answers with the data of every
    /// player, the phone's own last (OnInitialPlayerDataReceived) → phone reports its loaded levels.
    /// </summary>
    public class MyNetworkManager : NetworkManager
    {
        #region Nested Types

        public enum DisconnectionReason
        {
            /// <summary>No TV answered, or the TV has no seat for this phone (full, or a session runs).</summary>
            GameFullOrNotFound,
            /// <summary>The connection to the TV broke.</summary>
            ConnectionLost,
            /// <summary>The TV runs another network version.</summary>
            VersionMismatch,
        }

        /// <summary>
        /// The first version of the player data message. It writes nothing itself: the fields and
        /// their order are those of PlayerDataMessage2.
        /// </summary>
        public class PlayerDataMessage : MessageBase
        {
            public override void Serialize(NetworkWriter writer)
            {
            }

            public override void Deserialize(NetworkReader reader)
            {
            }
        }

        /// <summary>
        /// TV → phone: the levels loaded on the TV, bottom first; Additive[i] tells whether Names[i]
        /// lies on top of the ones under it.
        /// </summary>
        public class LevelsMessage : MessageBase
        {
            public string[] Names;
            public bool[] Additive;
        }

        /// <summary>
        /// Phone → TV: the levels the phone has loaded (PlayerData.LoadedLevels).
        /// </summary>
        public class LoadedLevelsMessage : MessageBase
        {
            public string[] Levels;
        }

        /// <summary>
        /// TV → phone: whether the TV's game is paused and whether the TV app runs in the background.
        /// </summary>
        public class ServerStateMessage : MessageBase
        {
            public bool Paused;
            public bool InBackground;
        }

        /// <summary>
        /// Raised on the TV when the address phones connect to changes.
        /// </summary>
        public class ServerIPConfigChanged : KNBaseEvent
        {
            public string IPAddress;
            public HotspotPS4Plugin.WifiInfo WifiInfo;
        }

        public class PS4HotspotStarting : KNBaseEvent
        {
        }

        public class PS4HotspotStopping : KNBaseEvent
        {
        }

        #endregion

        #region Constants

        /// <summary>
        /// Message ids of the session itself; the levels' messages use 100 and up (NetworkSender).
        /// </summary>
        public const short PLAYER_DATA_MSG = MsgType.Highest + 1;
        public const short LEVELS_MSG = MsgType.Highest + 2;
        public const short LOADED_LEVELS_MSG = MsgType.Highest + 3;
        public const short SERVER_STATE_MSG = MsgType.Highest + 4;
        public const short REJECT_MSG = MsgType.Highest + 5;

        private const string PENDING_GUID_PREFIX = "pending-";
        private const string AI_GUID_PREFIX = "AI-";

        #endregion

        #region Settings

        /// <summary>
        /// TV: how many AI players sit at the TV from the start. Set before the boot object wakes.
        /// </summary>
        public static int AIPlayerCount = 0;

        /// <summary>
        /// Phone: the TV's address to connect to when the manager starts; null or empty waits for the
        /// join screen (ConnectToServer). Set before the boot object wakes.
        /// </summary>
        public static string ServerAddress = null;

        /// <summary>
        /// Phone: the name to join with; null or empty takes LocalProfile's name.
        /// </summary>
        public static string LocalPlayerName = null;

        /// <summary>
        /// Phone: the avatar to ask for when joining; NO_AVATAR_ID lets the player pick one in the lobby.
        /// </summary>
        public static int LocalPlayerAvatarId = PlayerData.NO_AVATAR_ID;

        #endregion

        #region Fields

        private static MyNetworkManager m_Instance = null;

        /// <summary>
        /// Every player known on this device, in the order they joined.
        /// </summary>
        private List<PlayerData> m_Players = new List<PlayerData>();

        private bool m_SignInPlayersEnabled = true;

        private HotspotPS4Plugin.WifiInfo m_HotspotInfo = new HotspotPS4Plugin.WifiInfo();
        private string m_LastIpAddress = null;

        // TV
        private string m_LastLevelsSignature = null;
        private LevelsMessage m_LastLevels = new LevelsMessage() { Names = new string[0], Additive = new bool[0] };
        private ServerStateMessage m_ServerState = new ServerStateMessage();
        private List<string> m_ChangedPlayers = new List<string>();
        private List<NetworkConnection> m_NewConnections = new List<NetworkConnection>();

        // Phone
        private PlayerData m_LocalPlayerData = null;
        private NetworkConnection m_ServerConnection = null;
        private bool m_Joined = false;
        private bool m_InitialDataReceived = false;
        private bool m_ReinitOnJoin = false;
        private bool m_IsMockupClient = false;
        private bool m_HasRejectReason = false;
        private DisconnectionReason m_RejectReason = DisconnectionReason.GameFullOrNotFound;
        private LevelsMessage m_ServerLevels = null;
        private bool m_SyncingLevels = false;
        private bool m_ServerPaused = false;
        private bool m_ServerInBackground = false;

        #endregion

        #region Events

        /// <summary>
        /// TV: a player joined or came back (guid). Raised for AI players too.
        /// </summary>
        public event Action<string> OnPlayerAdded;

        /// <summary>
        /// TV: a phone left (guid). In the lobby its player is removed right after; in a session the
        /// player stays and the AI plays for it.
        /// </summary>
        public event Action<string> OnPlayerDisconnected;

        /// <summary>
        /// Phone: the TV accepted this phone and sent its player data (guid); raised once per connection.
        /// </summary>
        public event Action<string> OnInitialPlayerDataReceived;

        /// <summary>
        /// Phone: the connection to the TV ended, or could not be made.
        /// </summary>
        public event Action<DisconnectionReason> OnClientDisconnected;

        #endregion

        #region Properties

        public static MyNetworkManager Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Phone: this phone's player. Null on the TV.
        /// </summary>
        public PlayerData LocalPlayerData
        {
            get { return m_LocalPlayerData; }
        }

        /// <summary>
        /// True in the lobby: phones may join, and a player that leaves is removed. False during a
        /// session: only known players come back, and a player that leaves is played by the AI.
        /// </summary>
        public bool SignInPlayersEnabled
        {
            get { return m_SignInPlayersEnabled; }
            set
            {
                if (m_SignInPlayersEnabled != value)
                {
                    D.NetLog("Sign in of new players " + (value ? "enabled" : "disabled"));
                }
                m_SignInPlayersEnabled = value;
            }
        }

        /// <summary>
        /// Avatar ids held by the players present (not disconnected), in join order.
        /// </summary>
        public byte[] ClaimedActiveAvatars
        {
            get
            {
                return m_Players
                    .Where(p => !p.IsDisconnected && p.AvatarId != PlayerData.NO_AVATAR_ID)
                    .Select(p => (byte)p.AvatarId)
                    .ToArray();
            }
        }

        /// <summary>
        /// TV: the address phones connect to; phone: the TV's address. Empty when there is none.
        /// </summary>
        public string CurrentIpAddress
        {
            get
            {
                if (NetworkTypeHandler.IsServer)
                {
                    return NetworkServer.active ? NetworkServer.listenAddress : string.Empty;
                }
                return m_ServerConnection != null ? networkAddress : string.Empty;
            }
        }

        /// <summary>
        /// The console's own Wi-Fi hotspot; without one the name is empty.
        /// </summary>
        public HotspotPS4Plugin.WifiInfo HotspotInfo
        {
            get { return m_HotspotInfo; }
        }

        /// <summary>
        /// The most players a session holds: four, as its screens lay them out (the lobby's "X of 4", the result screens' places).
        /// </summary>
        private const int MaxPlayers = 4;

        #endregion

        #region Unity Methods

        protected virtual void Awake()
        {
            m_Instance = this;

            NetworkVersioning.UpdateConnectionConfig(connectionConfig, NetworkVersioning.ConnectionConfigVersion.Patch102);

            KNEvents.Instance.AddListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
            KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartFullGame);

            if (NetworkTypeHandler.IsServer)
            {
                KNEvents.Instance.AddListener<TimeManagerPausedStateChanged>(OnTimePausedStateChanged);
                KNEvents.Instance.AddListener<AppRunningInBackgroundChanged>(OnAppRunningInBackgroundChanged);
            }
            else
            {
                CreateLocalPlayerData();
            }
        }

        protected virtual void Start()
        {
            if (NetworkTypeHandler.IsServer)
            {
                if (StartServer())
                {
                    D.NetLog("TV listening for phones on " + NetworkServer.listenAddress + ":" + NetworkServer.listenPort);
                }
                CheckIpAddress();
                AddAIPlayers(AIPlayerCount);
            }
            else if (!string.IsNullOrEmpty(ServerAddress))
            {
                ConnectToServer(ServerAddress);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (NetworkTypeHandler.IsServer)
            {
                AssignMissingColors();
                SendChangedPlayers();
                SendLevelsIfChanged();
                GreetNewConnections();
                CheckIpAddress();
            }
        }

        protected virtual void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
            KNEvents.Instance.RemoveListener<RestartFullGameEvent>(OnRestartFullGame);
            KNEvents.Instance.RemoveListener<TimeManagerPausedStateChanged>(OnTimePausedStateChanged);
            KNEvents.Instance.RemoveListener<AppRunningInBackgroundChanged>(OnAppRunningInBackgroundChanged);

            if (NetworkServer.active)
            {
                StopServer();
            }
            if (client != null)
            {
                StopClient();
            }

            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }

        #endregion

        #region Players

        public PlayerData GetPlayerData(string guid)
        {
            return m_Players.FirstOrDefault(p => p.Guid == guid);
        }

        public bool HasPlayer(string guid)
        {
            return GetPlayerData(guid) != null;
        }

        /// <summary>
        /// The players in join order; AI players and disconnected players only when asked for.
        /// </summary>
        public List<PlayerData> GetPlayers(bool includeAI = false, bool includeDisconnected = false)
        {
            return m_Players.Where(p => (includeAI || !p.IsAI) && (includeDisconnected || !p.IsDisconnected)).ToList();
        }

        /// <summary>
        /// The players taking part in the game (PlayerData.InGame), connected or not, AI included.
        /// </summary>
        public List<PlayerData> GetIngamePlayers()
        {
            return m_Players.Where(p => p.InGame).ToList();
        }

        /// <summary>
        /// The player gives up its avatar; it is free for others to pick.
        /// </summary>
        public void CleanPlayerAvatar(string guid)
        {
            PlayerData data = GetPlayerData(guid);
            if (data == null)
            {
                D.NetWarning("CleanPlayerAvatar: no player " + guid);
                return;
            }

            data.AvatarId = PlayerData.NO_AVATAR_ID;
            data.HasAllData = false;
        }

        private PlayerData CreatePlayerData(string guid)
        {
            GameObject go = new GameObject("PlayerData " + guid);
            go.transform.SetParent(transform, false);

            PlayerData data = go.AddComponent<PlayerData>();
            data.Guid = guid;
            data.Statistics.Init(guid);
            data.AddedToServerTime = Time.realtimeSinceStartup;

            m_Players.Add(data);
            return data;
        }

        private void DestroyPlayerData(PlayerData data)
        {
            ReleaseColor(data);
            m_Players.Remove(data);
            Destroy(data.gameObject);
        }

        private bool IsAvatarFree(int avatarId, string guid)
        {
            if (avatarId < 0 || (AvatarDistributor.Instance != null && avatarId >= AvatarDistributor.Instance.Avatars.Length))
            {
                return false;
            }
            return !m_Players.Any(p => p.Guid != guid && !p.IsDisconnected && p.AvatarId == avatarId);
        }

        private int FirstFreeAvatar(string guid)
        {
            for (int id = 0; id < AvatarDistributor.Instance.Avatars.Length; id++)
            {
                if (IsAvatarFree(id, guid))
                {
                    return id;
                }
            }
            return PlayerData.NO_AVATAR_ID;
        }

        /// <summary>
        /// Gives the player its colour set: the one it has if still free, else the first free one.
        /// </summary>
        private void AssignColor(PlayerData data)
        {
            AvatarDistributor distributor = AvatarDistributor.Instance;
            if (distributor == null || distributor.m_PlayerColors == null || distributor.m_PlayerColors.Length == 0)
            {
                return;
            }

            PlayerColors[] colors = distributor.m_PlayerColors;
            int colorId = data.ColorId;
            if (colorId < 0 || colorId >= colors.Length || (colors[colorId].IsAssigned() && colors[colorId].GetAssignedPlayerGUID() != data.Guid))
            {
                colorId = Array.FindIndex(colors, c => !c.IsAssigned() || c.GetAssignedPlayerGUID() == data.Guid);
            }

            if (colorId < 0)
            {
                D.NetWarning("No free colour for player " + data.Guid);
                return;
            }

            colors[colorId].Assign(data.Guid);
            data.ColorId = colorId;
            ApplyColors(data);
        }

        private static void ApplyColors(PlayerData data)
        {
            AvatarDistributor distributor = AvatarDistributor.Instance;
            if (distributor == null || distributor.m_PlayerColors == null || data.ColorId < 0 || data.ColorId >= distributor.m_PlayerColors.Length)
            {
                return;
            }

            PlayerColors colors = distributor.m_PlayerColors[data.ColorId];
            data.AvatarColor = colors.AvatarColor;
            data.UIColor = colors.UIColor;
            data.UISecondaryColor = colors.UISecondaryColor;
        }

        private static void ReleaseColor(PlayerData data)
        {
            AvatarDistributor distributor = AvatarDistributor.Instance;
            if (distributor == null || distributor.m_PlayerColors == null)
            {
                return;
            }

            foreach (PlayerColors colors in distributor.m_PlayerColors)
            {
                if (colors.GetAssignedPlayerGUID() == data.Guid)
                {
                    colors.Unassign();
                }
            }
        }

        /// <summary>
        /// After a restart the players have no colour (PlayerData clears it): they get one again, in join order.
        /// </summary>
        private void AssignMissingColors()
        {
            foreach (PlayerData data in m_Players)
            {
                if (data.ColorId == PlayerData.NO_COLOR_ID)
                {
                    AssignColor(data);
                }
            }
        }

        private static bool HasChosenAll(PlayerData data)
        {
            return data.AvatarId != PlayerData.NO_AVATAR_ID && !string.IsNullOrEmpty(data.PlayerName);
        }

        private void OnPlayerDataUpdated(OnPlayerDataUpdated e)
        {
            if (!NetworkTypeHandler.IsServer || !m_Players.Contains(e.Data))
            {
                return;
            }

            if (!e.Data.HasAllData && HasChosenAll(e.Data))
            {
                e.Data.HasAllData = true;
            }

            if (!m_ChangedPlayers.Contains(e.Guid))
            {
                m_ChangedPlayers.Add(e.Guid);
            }
        }

        private void OnRestartFullGame(RestartFullGameEvent e)
        {
            if (!NetworkTypeHandler.IsServer)
            {
                return;
            }

            // The players' own handlers clear their colour ids; the sets are handed out again in Update.
            foreach (PlayerData data in m_Players)
            {
                ReleaseColor(data);
            }
        }

        #endregion

        #region AI Players

        /// <summary>
        /// Adds AI players as a phone would join: each with its own avatar, colour and name, in the game at once.
        /// </summary>
        public void AddAIPlayers(int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (m_Players.Count >= MaxPlayers)
                {
                    D.NetWarning("No seat left for more AI players: " + m_Players.Count + " of " + MaxPlayers + " players");
                    return;
                }

                int number = m_Players.Count(p => p.IsAI) + 1;
                string guid = AI_GUID_PREFIX + number;
                while (HasPlayer(guid))
                {
                    number++;
                    guid = AI_GUID_PREFIX + number;
                }

                PlayerData data = CreatePlayerData(guid);
                data.IsAI = true;
                data.InGame = true;
                data.BuildNumber = NetworkVersioning.V1;
                data.AvatarId = FirstFreeAvatar(guid);
                data.PlayerName = AIName(data, number);
                AssignColor(data);
                data.HasAllData = true;

                D.NetLog("Player added: " + data.PlayerName + " (guid " + guid + ", avatar " + data.AvatarId + ", colour " + data.ColorId + ", AI)");

                BroadcastPlayerData(data, false);
                RaisePlayerAdded(guid);
            }
        }

        private static string AIName(PlayerData data, int number)
        {
            AvatarInfo avatar = data.Avatar;
            if (avatar == null)
            {
                return "AI " + number;
            }

            string localizedName = avatar.LocalizedName;
            return string.IsNullOrEmpty(localizedName) ? avatar.name : localizedName;
        }

        private void RaisePlayerAdded(string guid)
        {
            if (OnPlayerAdded != null)
            {
                OnPlayerAdded(guid);
            }
        }

        #endregion

        #region Server

        public override void OnStartServer()
        {
            base.OnStartServer();

            NetworkServer.RegisterHandler(PLAYER_DATA_MSG, OnServerPlayerDataMessage);
            NetworkServer.RegisterHandler(LOADED_LEVELS_MSG, OnServerLoadedLevelsMessage);
        }

        /// <summary>
        /// A phone connected: it waits under a temporary guid until its player data arrives. In the
        /// next frame (when the phone's side of the connection is set up) it learns which levels to
        /// load first; while the TV loads a level, once that level has started, so that its player manager hears the join.
        /// </summary>
        public override void OnServerConnect(NetworkConnection conn)
        {
            base.OnServerConnect(conn);

            string pendingGuid = PENDING_GUID_PREFIX + conn.connectionId;
            D.NetLog("Phone connected from " + conn.address + " (connection " + conn.connectionId + ")");
            NetworkSender.Instance.RegisterConnection(conn, pendingGuid, true);

            m_NewConnections.Add(conn);
        }

        private void GreetNewConnections()
        {
            SceneLoader loader = SceneLoader.Instance;
            if (m_NewConnections.Count == 0 || loader.IsLoading || loader.ActiveGame == null || !loader.ActiveGame.Started)
            {
                return;
            }

            List<NetworkConnection> connections = new List<NetworkConnection>(m_NewConnections);
            m_NewConnections.Clear();
            foreach (NetworkConnection conn in connections)
            {
                if (conn.isConnected)
                {
                    conn.Send(LEVELS_MSG, m_LastLevels);
                    conn.Send(SERVER_STATE_MSG, m_ServerState);
                }
            }
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            base.OnServerDisconnect(conn);

            OnConnectionClosed(conn);
        }

        public override void OnServerError(NetworkConnection conn, int errorCode)
        {
            base.OnServerError(conn, errorCode);

            D.NetError("Network error " + (NetworkError)errorCode + " on connection " + conn.connectionId);
        }

        private static bool IsPendingGuid(string guid)
        {
            return guid != null && guid.StartsWith(PENDING_GUID_PREFIX, StringComparison.Ordinal);
        }

        private void OnServerPlayerDataMessage(NetworkMessage netMsg)
        {
            PlayerDataMessage2 message = netMsg.ReadMessage<PlayerDataMessage2>();
            NetworkConnection conn = netMsg.conn;
            string connectionGuid = NetworkSender.Instance.GuidFromConnection(conn);

            if (connectionGuid == null)
            {
                D.NetWarning("Player data from an unknown connection " + conn.connectionId);
                return;
            }

            if (message.DeletePlayer)
            {
                D.NetLog("Player " + message.Name + " (" + message.PlayerGuid + ") leaves the game");
                OnConnectionClosed(conn);
                return;
            }

            if (message.ServerBuildNumber != NetworkVersioning.V1)
            {
                D.NetWarning("Phone " + message.PlayerGuid + " runs network version " + message.ServerBuildNumber + ", the TV " + NetworkVersioning.V1);
                Reject(conn, DisconnectionReason.VersionMismatch);
                return;
            }

            if (string.IsNullOrEmpty(message.PlayerGuid))
            {
                D.NetWarning("Player data without a guid from connection " + conn.connectionId);
                Reject(conn, DisconnectionReason.GameFullOrNotFound);
                return;
            }

            if (!IsPendingGuid(connectionGuid))
            {
                // Already joined: the phone sends its data again.
                UpdateFromPhone(GetPlayerData(connectionGuid), message, true);
                return;
            }

            PlayerData data = GetPlayerData(message.PlayerGuid);
            if (data == null)
            {
                if (!SignInPlayersEnabled)
                {
                    D.NetLog("Phone " + message.Name + " (" + message.PlayerGuid + ") can't join: a session is running");
                    Reject(conn, DisconnectionReason.GameFullOrNotFound);
                    return;
                }
                if (m_Players.Count >= MaxPlayers)
                {
                    D.NetLog("Phone " + message.Name + " (" + message.PlayerGuid + ") can't join: the game is full");
                    Reject(conn, DisconnectionReason.GameFullOrNotFound);
                    return;
                }
            }

            NetworkSender.Instance.ChangeConnectionGuid(connectionGuid, message.PlayerGuid);

            if (data == null)
            {
                data = CreatePlayerData(message.PlayerGuid);
                data.InGame = false;
                UpdateFromPhone(data, message, true);
                AssignColor(data);
                data.HasAllData = HasChosenAll(data);

                D.NetLog("Player added: " + data.PlayerName + " (guid " + data.Guid + ", avatar " + data.AvatarId + ", colour " + data.ColorId + ", phone " + conn.address + ")");
            }
            else
            {
                data.IsDisconnected = false;
                UpdateFromPhone(data, message, message.ReinitPlayer);
                if (data.ColorId == PlayerData.NO_COLOR_ID)
                {
                    AssignColor(data);
                }

                D.NetLog("Player back: " + data.PlayerName + " (guid " + data.Guid + ", avatar " + data.AvatarId + ", colour " + data.ColorId + ", phone " + conn.address + ")");
            }

            SendAllPlayersTo(conn, data);
            conn.Send(SERVER_STATE_MSG, m_ServerState);
            BroadcastPlayerData(data, false, conn);

            RaisePlayerAdded(data.Guid);
        }

        /// <summary>
        /// Takes the phone's data: build number always; name, avatar and photo when asked to (a new
        /// player, a reinitialised one).
        /// </summary>
        private void UpdateFromPhone(PlayerData data, PlayerDataMessage2 message, bool takeChoices)
        {
            if (data == null)
            {
                return;
            }

            data.BuildNumber = message.ServerBuildNumber;
            if (!takeChoices)
            {
                return;
            }

            if (!string.IsNullOrEmpty(message.Name))
            {
                data.PlayerName = message.Name;
            }
            if (message.AvatarId != PlayerData.NO_AVATAR_ID)
            {
                data.AvatarId = IsAvatarFree(message.AvatarId, data.Guid) ? message.AvatarId : PlayerData.NO_AVATAR_ID;
            }
            if (message.PhotoData != null && message.PhotoData.Length > 0)
            {
                data.PhotoData = message.PhotoData;
            }
        }

        private void OnServerLoadedLevelsMessage(NetworkMessage netMsg)
        {
            LoadedLevelsMessage message = netMsg.ReadMessage<LoadedLevelsMessage>();
            PlayerData data = GetPlayerData(NetworkSender.Instance.GuidFromConnection(netMsg.conn));
            if (data == null)
            {
                return;
            }

            data.LoadedLevels = message.Levels ?? new string[0];
            D.NetLog("Player " + data.PlayerName + " has loaded: " + string.Join(", ", data.LoadedLevels));
        }

        /// <summary>
        /// Tells the phone why, then closes its connection.
        /// </summary>
        private void Reject(NetworkConnection conn, DisconnectionReason reason)
        {
            conn.Send(REJECT_MSG, new IntegerMessage((int)reason));
            NetworkSender.Instance.CleanupConnection(conn);
        }

        /// <summary>
        /// A phone's connection ended (closed by either side, or the phone left).
        /// </summary>
        private void OnConnectionClosed(NetworkConnection conn)
        {
            string guid = NetworkSender.Instance.GuidFromConnection(conn);
            if (guid == null)
            {
                // Replaced by a newer connection of the same phone, or already handled.
                return;
            }

            NetworkSender.Instance.CleanupConnection(conn);

            if (IsPendingGuid(guid))
            {
                D.NetLog("Phone " + conn.address + " left before joining");
                return;
            }

            PlayerData data = GetPlayerData(guid);
            if (data == null || data.IsDisconnected)
            {
                return;
            }

            data.IsDisconnected = true;
            bool remove = SignInPlayersEnabled;
            D.NetLog("Player disconnected: " + data.PlayerName + " (guid " + guid + ")" + (remove ? ", removed" : ", the AI plays for it"));

            if (OnPlayerDisconnected != null)
            {
                OnPlayerDisconnected(guid);
            }

            if (remove)
            {
                BroadcastPlayerData(data, true);
                DestroyPlayerData(data);
            }
        }

        private PlayerDataMessage2 CreatePlayerDataMessage(PlayerData data, bool deletePlayer)
        {
            return new PlayerDataMessage2()
            {
                PlayerGuid = data.Guid,
                AvatarId = data.AvatarId,
                ColorId = data.ColorId,
                PhotoData = data.PhotoData,
                DeletePlayer = deletePlayer,
                ReinitPlayer = false,
                Name = data.PlayerName ?? string.Empty,
                SKU = RuntimeBuildSettings.RuntimeInstance.SKU ?? string.Empty,
                ServerBuildNumber = NetworkVersioning.V1,
                UniqueSessionId = WWSGAHelper.UniqueSessionId ?? string.Empty,
                IsAI = data.IsAI,
                GameId = WWSGAHelper.UniqueGameId ?? string.Empty
            };
        }

        /// <summary>
        /// The joined phones (their connection is registered under their player's guid).
        /// </summary>
        private IEnumerable<NetworkConnection> JoinedConnections()
        {
            return NetworkServer.connections
                .Where(c => c.isConnected && HasPlayer(NetworkSender.Instance.GuidFromConnection(c)))
                .ToList();
        }

        /// <summary>
        /// Every player's data, the receiving phone's own last: that one completes its join.
        /// </summary>
        private void SendAllPlayersTo(NetworkConnection conn, PlayerData own)
        {
            foreach (PlayerData data in m_Players)
            {
                if (data != own)
                {
                    conn.Send(PLAYER_DATA_MSG, CreatePlayerDataMessage(data, false));
                }
            }
            conn.Send(PLAYER_DATA_MSG, CreatePlayerDataMessage(own, false));
        }

        private void BroadcastPlayerData(PlayerData data, bool deletePlayer, NetworkConnection except = null)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            PlayerDataMessage2 message = CreatePlayerDataMessage(data, deletePlayer);
            foreach (NetworkConnection conn in JoinedConnections())
            {
                if (conn != except)
                {
                    conn.Send(PLAYER_DATA_MSG, message);
                }
            }
        }

        /// <summary>
        /// The players whose data changed this frame, to every phone.
        /// </summary>
        private void SendChangedPlayers()
        {
            if (m_ChangedPlayers.Count == 0)
            {
                return;
            }

            List<string> changed = new List<string>(m_ChangedPlayers);
            m_ChangedPlayers.Clear();
            foreach (string guid in changed)
            {
                PlayerData data = GetPlayerData(guid);
                if (data != null)
                {
                    BroadcastPlayerData(data, false);
                }
            }
        }

        /// <summary>
        /// When the TV's loaded levels change (and no load runs), every phone is told to load the same.
        /// </summary>
        private void SendLevelsIfChanged()
        {
            SceneLoader loader = SceneLoader.Instance;
            if (loader == null || loader.IsLoading)
            {
                return;
            }

            string signature = string.Join("|", loader.Games.Select(g => g.Name + (g.Additive ? "+" : string.Empty)).ToArray());
            if (signature == m_LastLevelsSignature)
            {
                return;
            }

            m_LastLevelsSignature = signature;
            m_LastLevels = new LevelsMessage()
            {
                Names = loader.Games.Select(g => g.Name).ToArray(),
                Additive = loader.Games.Select(g => g.Additive).ToArray()
            };

            if (NetworkServer.active && NetworkServer.connections.Count > 0)
            {
                D.NetLog("Phones load: " + string.Join(", ", m_LastLevels.Names));
                NetworkServer.SendToAll(LEVELS_MSG, m_LastLevels);
            }
        }

        private void OnTimePausedStateChanged(TimeManagerPausedStateChanged e)
        {
            m_ServerState.Paused = e.Paused;
            SendServerState();
        }

        private void OnAppRunningInBackgroundChanged(AppRunningInBackgroundChanged e)
        {
            m_ServerState.InBackground = e.AppRunningInBackground;
            SendServerState();
        }

        private void SendServerState()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            foreach (NetworkConnection conn in JoinedConnections())
            {
                conn.Send(SERVER_STATE_MSG, m_ServerState);
            }
        }

        private void CheckIpAddress()
        {
            string ip = CurrentIpAddress;
            if (ip == m_LastIpAddress)
            {
                return;
            }

            m_LastIpAddress = ip;
            KNEvents.Instance.Raise(new ServerIPConfigChanged() { IPAddress = ip, WifiInfo = m_HotspotInfo });
        }

        #endregion

        #region Client

        /// <summary>
        /// Phone: connects to the TV at this address (the join screen, or ServerAddress at start).
        /// </summary>
        public void ConnectToServer(string ipAddress)
        {
            if (client != null)
            {
                CloseClient();
            }

            networkAddress = ipAddress;
            m_IsMockupClient = false;
            m_HasRejectReason = false;
            D.NetLog("Connecting to the TV at " + ipAddress + ":" + networkPort);
            StartClient();
        }

        public override void OnStartClient(NetworkClient newClient)
        {
            base.OnStartClient(newClient);

            newClient.RegisterHandler(PLAYER_DATA_MSG, OnClientPlayerDataMessage);
            newClient.RegisterHandler(LEVELS_MSG, OnClientLevelsMessage);
            newClient.RegisterHandler(SERVER_STATE_MSG, OnClientServerStateMessage);
            newClient.RegisterHandler(REJECT_MSG, OnClientRejectMessage);
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            base.OnClientConnect(conn);

            m_ServerConnection = conn;
            m_Joined = false;
            m_InitialDataReceived = false;
            D.NetLog("Connected to the TV at " + networkAddress + ":" + networkPort);
            NetworkSender.Instance.RegisterConnection(conn);
        }

        /// <summary>
        /// The TV closed the connection, it broke, or no TV answered.
        /// </summary>
        public override void OnClientDisconnect(NetworkConnection conn)
        {
            DisconnectionReason reason = m_HasRejectReason
                ? m_RejectReason
                : (m_ServerConnection != null ? DisconnectionReason.ConnectionLost : DisconnectionReason.GameFullOrNotFound);

            D.NetLog("Disconnected from the TV at " + networkAddress + " (" + reason + ")");

            NetworkSender.Instance.CleanupConnection(conn);
            m_ServerConnection = null;
            m_Joined = false;
            m_HasRejectReason = false;

            base.OnClientDisconnect(conn);

            RaiseClientDisconnected(reason);
        }

        public override void OnClientError(NetworkConnection conn, int errorCode)
        {
            base.OnClientError(conn, errorCode);

            D.NetError("Network error " + (NetworkError)errorCode + " on the connection to the TV");
        }

        private void CreateLocalPlayerData()
        {
            m_LocalPlayerData = CreatePlayerData(LocalProfile.Instance.Guid);
            m_LocalPlayerData.PlayerName = string.IsNullOrEmpty(LocalPlayerName) ? LocalProfile.Instance.Name : LocalPlayerName;
            m_LocalPlayerData.AvatarId = LocalPlayerAvatarId;
            m_LocalPlayerData.BuildNumber = NetworkVersioning.V1;
        }

        /// <summary>
        /// Phone: asks the TV for a seat with this phone's data.
        /// </summary>
        private void SendJoin()
        {
            PlayerData local = m_LocalPlayerData;
            PlayerDataMessage2 message = new PlayerDataMessage2()
            {
                PlayerGuid = local.Guid,
                AvatarId = local.AvatarId,
                ColorId = local.ColorId,
                PhotoData = local.PhotoData,
                DeletePlayer = false,
                ReinitPlayer = m_ReinitOnJoin,
                Name = local.PlayerName ?? string.Empty,
                SKU = RuntimeBuildSettings.RuntimeInstance.SKU ?? string.Empty,
                ServerBuildNumber = NetworkVersioning.V1,
                UniqueSessionId = WWSGAHelper.UniqueSessionId ?? string.Empty,
                IsAI = false,
                GameId = WWSGAHelper.UniqueGameId ?? string.Empty
            };

            m_ReinitOnJoin = false;
            m_Joined = true;
            D.NetLog("Joining the TV as " + message.Name + " (guid " + message.PlayerGuid + ", avatar " + message.AvatarId + ")");
            m_ServerConnection.Send(PLAYER_DATA_MSG, message);
        }

        private void OnClientPlayerDataMessage(NetworkMessage netMsg)
        {
            PlayerDataMessage2 message = netMsg.ReadMessage<PlayerDataMessage2>();
            bool isLocal = m_LocalPlayerData != null && message.PlayerGuid == m_LocalPlayerData.Guid;
            PlayerData data = GetPlayerData(message.PlayerGuid);

            if (message.DeletePlayer)
            {
                if (data != null && !isLocal)
                {
                    DestroyPlayerData(data);
                }
                return;
            }

            if (data == null)
            {
                data = CreatePlayerData(message.PlayerGuid);
            }

            data.IsAI = message.IsAI;
            data.AvatarId = message.AvatarId;
            data.ColorId = message.ColorId;
            ApplyColors(data);
            if (!string.IsNullOrEmpty(message.Name))
            {
                data.PlayerName = message.Name;
            }
            if (message.PhotoData != null && message.PhotoData.Length > 0)
            {
                data.PhotoData = message.PhotoData;
            }
            data.HasAllData = HasChosenAll(data);

            if (isLocal && !m_InitialDataReceived)
            {
                m_InitialDataReceived = true;
                if (!string.IsNullOrEmpty(message.GameId))
                {
                    WWSGAHelper.UniqueGameId = message.GameId;
                }

                D.NetLog("Joined the TV as " + data.PlayerName + " (guid " + data.Guid + ", avatar " + data.AvatarId + ", colour " + data.ColorId + ")");
                if (OnInitialPlayerDataReceived != null)
                {
                    OnInitialPlayerDataReceived(data.Guid);
                }
            }
        }

        private void OnClientLevelsMessage(NetworkMessage netMsg)
        {
            m_ServerLevels = netMsg.ReadMessage<LevelsMessage>();
            if (!m_SyncingLevels)
            {
                StartCoroutine(SyncLevels());
            }
        }

        /// <summary>
        /// Phone: loads and unloads until its levels are the TV's, then joins (the first time) and
        /// reports what it has loaded.
        /// </summary>
        private IEnumerator SyncLevels()
        {
            m_SyncingLevels = true;

            SceneLoader loader = SceneLoader.Instance;
            while (loader != null && m_ServerConnection != null)
            {
                string[] names = m_ServerLevels.Names ?? new string[0];
                bool[] additive = m_ServerLevels.Additive ?? new bool[0];
                List<SceneLoader.GameEntry> loaded = loader.Games;

                int common = 0;
                while (common < names.Length && common < loaded.Count && loaded[common].Name == names[common])
                {
                    common++;
                }

                if (common == names.Length && common == loaded.Count)
                {
                    break;
                }

                if (common == 0 && names.Length > 0)
                {
                    D.NetLog("Loading " + names[0] + " as the TV did");
                    yield return loader.LoadGame(names[0], false, false, false, true);
                }
                else if (loaded.Count > common && common > 0)
                {
                    D.NetLog("Unloading " + loaded[loaded.Count - 1].Name + " as the TV did");
                    yield return loader.UnloadGame(loaded[loaded.Count - 1].Name);
                }
                else if (common < names.Length)
                {
                    bool loadAdditive = common < additive.Length && additive[common];
                    D.NetLog("Loading " + names[common] + (loadAdditive ? " (additive)" : string.Empty) + " as the TV did");
                    yield return loader.LoadGame(names[common], loadAdditive, false, false, true);
                }
                else
                {
                    // The TV has no level loaded: what is loaded here stays until the TV loads one.
                    break;
                }
            }

            m_SyncingLevels = false;

            if (m_ServerConnection == null || !m_ServerConnection.isConnected)
            {
                yield break;
            }

            if (!m_Joined)
            {
                SendJoin();
            }

            string[] loadedLevels = loader != null ? loader.Games.Select(g => g.Name).ToArray() : new string[0];
            m_ServerConnection.Send(LOADED_LEVELS_MSG, new LoadedLevelsMessage() { Levels = loadedLevels });
        }

        private void OnClientServerStateMessage(NetworkMessage netMsg)
        {
            ServerStateMessage message = netMsg.ReadMessage<ServerStateMessage>();

            if (message.Paused != m_ServerPaused)
            {
                m_ServerPaused = message.Paused;
                KNEvents.Instance.Raise(new OnServerPauseChangedEvent(gameObject, m_ServerPaused));
            }

            if (message.InBackground != m_ServerInBackground)
            {
                m_ServerInBackground = message.InBackground;
                KNEvents.Instance.Raise(new OnServerBackgroundStateChangedEvent(gameObject, m_ServerInBackground));
            }
        }

        private void OnClientRejectMessage(NetworkMessage netMsg)
        {
            m_RejectReason = (DisconnectionReason)netMsg.ReadMessage<IntegerMessage>().value;
            m_HasRejectReason = true;
            D.NetWarning("The TV refused this phone: " + m_RejectReason);
        }

        /// <summary>
        /// Closes the connection to the TV without the disconnect callbacks.
        /// </summary>
        private void CloseClient()
        {
            if (m_ServerConnection != null)
            {
                NetworkSender.Instance.CleanupConnection(m_ServerConnection);
            }

            m_ServerConnection = null;
            m_Joined = false;
            m_InitialDataReceived = false;
            StopClient();
        }

        private void RaiseClientDisconnected(DisconnectionReason reason)
        {
            if (OnClientDisconnected != null)
            {
                OnClientDisconnected(reason);
            }
        }

        /// <summary>
        /// Ends the connection. leaveGame: the player leaves the game (the TV is told first, and
        /// nothing reconnects). connectionError: the connection was found broken. On the TV every
        /// phone is disconnected and handled as one that left.
        /// </summary>
        public void ForceDisconnect(bool leaveGame, bool connectionError, DisconnectionReason reason)
        {
            string text = "Force disconnect (" + reason + (leaveGame ? ", leaving the game" : string.Empty) + ")";
            if (connectionError)
            {
                D.NetError(text);
            }
            else
            {
                D.NetLog(text);
            }

            if (NetworkTypeHandler.IsServer)
            {
                foreach (NetworkConnection conn in NetworkServer.connections.ToList())
                {
                    OnConnectionClosed(conn);
                }
                return;
            }

            if (leaveGame && m_Joined && m_ServerConnection != null && m_ServerConnection.isConnected)
            {
                PlayerDataMessage2 message = new PlayerDataMessage2()
                {
                    PlayerGuid = m_LocalPlayerData.Guid,
                    AvatarId = m_LocalPlayerData.AvatarId,
                    ColorId = m_LocalPlayerData.ColorId,
                    DeletePlayer = true,
                    Name = m_LocalPlayerData.PlayerName ?? string.Empty,
                    SKU = string.Empty,
                    ServerBuildNumber = NetworkVersioning.V1,
                    UniqueSessionId = WWSGAHelper.UniqueSessionId ?? string.Empty,
                    GameId = string.Empty
                };
                m_ServerConnection.Send(PLAYER_DATA_MSG, message);
            }

            CloseClient();
            RaiseClientDisconnected(reason);
            if (leaveGame)
            {
                // The disconnect above starts the phone's automatic reconnect at the end of the frame; leaving stops it.
                KNEvents.Instance.Raise(new LeaveAfterDisconnect());
            }
        }

        /// <summary>
        /// Phone: drops the connection and connects again to the same TV. reinitPlayer: the TV takes
        /// this phone's name, avatar and photo again instead of keeping its own.
        /// </summary>
        public void ForceReconnect(bool reinitPlayer)
        {
            if (NetworkTypeHandler.IsServer)
            {
                return;
            }

            if (string.IsNullOrEmpty(networkAddress))
            {
                D.NetWarning("Force reconnect: no TV address");
                return;
            }

            D.NetLog("Force reconnect to " + networkAddress);
            m_ReinitOnJoin = reinitPlayer;
            string address = networkAddress;
            CloseClient();
            ConnectToServer(address);
        }

        /// <summary>
        /// Phone: checks that the connection to the TV still stands (after the app was paused or lost focus).
        /// </summary>
        public void CheckClientConnections()
        {
            if (NetworkTypeHandler.IsServer || m_IsMockupClient || m_ServerConnection == null)
            {
                return;
            }

            NetworkSender.Instance.CheckConnections();
        }

        /// <summary>
        /// Phone without a TV, for the automated client test: the local player gets an avatar and a
        /// colour as if the TV had accepted it.
        /// </summary>
        public void BeginMockupClient()
        {
            if (m_LocalPlayerData == null)
            {
                CreateLocalPlayerData();
            }

            m_IsMockupClient = true;
            if (m_LocalPlayerData.AvatarId == PlayerData.NO_AVATAR_ID)
            {
                m_LocalPlayerData.AvatarId = 0;
            }
            if (m_LocalPlayerData.ColorId == PlayerData.NO_COLOR_ID)
            {
                m_LocalPlayerData.ColorId = 0;
                ApplyColors(m_LocalPlayerData);
            }
            m_LocalPlayerData.InGame = true;
            m_LocalPlayerData.HasAllData = true;

            D.NetLog("Mockup client started as " + m_LocalPlayerData.PlayerName + " (guid " + m_LocalPlayerData.Guid + ")");
            if (OnInitialPlayerDataReceived != null)
            {
                OnInitialPlayerDataReceived(m_LocalPlayerData.Guid);
            }
        }

        #endregion

        #region Hotspot

        /// <summary>
        /// Only the console runs its own Wi-Fi hotspot; this machine has none.
        /// </summary>
        public bool IsPS4HotspotRunning()
        {
            return false;
        }

        public void StartPS4Hotspot()
        {
            D.NetWarning("No console hotspot on this machine: phones join over the local network");
        }

        public void StopPS4Hotspot()
        {
            D.NetWarning("No console hotspot on this machine to stop");
        }

        #endregion
    }
}
