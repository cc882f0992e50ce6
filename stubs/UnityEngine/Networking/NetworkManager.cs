// Stand-in for the engine's NetworkManager (UnityEngine.Networking): starts and stops the server and the client and turns their connect,
// disconnect and error messages into the virtual On* calls a game's manager overrides. No scenes or player objects are spawned.
// Its Update delivers, during the frame, what the TCP transport received (NetworkTransport.Pump); a subclass overriding Update calls base.Update.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        [SerializeField]
        private string m_NetworkAddress = "localhost";

        [SerializeField]
        private int m_NetworkPort = 7777;

        [SerializeField]
        private int m_MaxConnections = 4;

        private ConnectionConfig m_ConnectionConfig;

        public NetworkClient client;
        public bool isNetworkActive;

        public string networkAddress
        {
            get { return m_NetworkAddress; }
            set { m_NetworkAddress = value; }
        }

        public int networkPort
        {
            get { return m_NetworkPort; }
            set { m_NetworkPort = value; }
        }

        public int maxConnections
        {
            get { return m_MaxConnections; }
            set { m_MaxConnections = value; }
        }

        /// <summary>Made on first use with the engine's two default channels: 0 reliable sequenced, 1 unreliable.</summary>
        public ConnectionConfig connectionConfig
        {
            get
            {
                if (m_ConnectionConfig == null)
                {
                    m_ConnectionConfig = new ConnectionConfig();
                    m_ConnectionConfig.AddChannel(QosType.ReliableSequenced);
                    m_ConnectionConfig.AddChannel(QosType.Unreliable);
                }
                return m_ConnectionConfig;
            }
        }

        #region Frame
        /// <summary>Hands over the connections and messages the transport received since the last frame.</summary>
        protected virtual void Update()
        {
            NetworkTransport.Pump();
        }
        #endregion

        #region Start and stop
        public virtual bool StartServer()
        {
            NetworkServer.Configure(connectionConfig, m_MaxConnections);
            if (!NetworkServer.Listen(m_NetworkPort))
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }

            RegisterServerMessages();
            isNetworkActive = true;
            OnStartServer();
            return true;
        }

        public virtual NetworkClient StartClient()
        {
            isNetworkActive = true;
            NetworkClient newClient = new NetworkClient();
            client = newClient;
            newClient.Configure(connectionConfig, 1);
            RegisterClientMessages(newClient);
            OnStartClient(newClient);
            newClient.Connect(m_NetworkAddress, m_NetworkPort);
            return newClient;
        }

        public void StopServer()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = client != null;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                NetworkClient stopping = client;
                client = null;
                stopping.Shutdown();
            }
            isNetworkActive = NetworkServer.active;
        }
        #endregion

        #region Message routing
        private void RegisterServerMessages()
        {
            NetworkServer.RegisterHandler(MsgType.Connect, OnServerConnectInternal);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnServerDisconnectInternal);
            NetworkServer.RegisterHandler(MsgType.Error, OnServerErrorInternal);
        }

        private void RegisterClientMessages(NetworkClient networkClient)
        {
            networkClient.RegisterHandler(MsgType.Connect, OnClientConnectInternal);
            networkClient.RegisterHandler(MsgType.Disconnect, OnClientDisconnectInternal);
            networkClient.RegisterHandler(MsgType.Error, OnClientErrorInternal);
        }

        private void OnServerConnectInternal(NetworkMessage netMsg)
        {
            OnServerConnect(netMsg.conn);
        }

        private void OnServerDisconnectInternal(NetworkMessage netMsg)
        {
            OnServerDisconnect(netMsg.conn);
        }

        private void OnServerErrorInternal(NetworkMessage netMsg)
        {
            OnServerError(netMsg.conn, ReadErrorCode(netMsg));
        }

        private void OnClientConnectInternal(NetworkMessage netMsg)
        {
            OnClientConnect(netMsg.conn);
        }

        private void OnClientDisconnectInternal(NetworkMessage netMsg)
        {
            OnClientDisconnect(netMsg.conn);
        }

        private void OnClientErrorInternal(NetworkMessage netMsg)
        {
            OnClientError(netMsg.conn, ReadErrorCode(netMsg));
        }

        private static int ReadErrorCode(NetworkMessage netMsg)
        {
            if (netMsg.reader == null)
            {
                // A message without a reader reports 0, which is NetworkError.Ok.
                return 0;
            }
            return netMsg.ReadMessage<ErrorMessage>().errorCode;
        }
        #endregion

        #region Virtual callbacks
        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        /// <summary>
        /// This body is empty here. The engine's version destroys the player objects owned by the
        /// disconnected connection.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerError(NetworkConnection conn, int errorCode)
        {
        }

        /// <summary>As the engine: the client's connection becomes ready.</summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            // Only the flag is set here. The engine's version also sends the ready message to the
            // server and, when players are created automatically, asks to add one.
            conn.isReady = true;
        }

        /// <summary>As the engine: the client stops.</summary>
        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode)
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStopClient()
        {
        }

        #endregion
    }
}
