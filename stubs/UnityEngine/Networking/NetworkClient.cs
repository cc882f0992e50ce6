// Stand-in for the engine's NetworkClient (UnityEngine.Networking): the client's connection to a server and the handlers installed on it.
// Connect reaches a server listening on that port in this process directly, any other over TCP (TcpTransport: the result arrives in a
// later frame); a connection opened by another transport is taken with Connect(NetworkConnection).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        private readonly Dictionary<short, NetworkMessageDelegate> m_MessageHandlers = new Dictionary<short, NetworkMessageDelegate>();
        private NetworkConnection m_Connection;
        private ConnectionConfig m_Config;
        private string m_ServerIp = string.Empty;
        private int m_ServerPort;
        private int m_ConnectAttempt;
        private bool m_Connecting;

        public NetworkClient()
        {
            s_Clients.Add(this);
        }

        public static bool active
        {
            get { return s_Clients.Count > 0; }
        }

        public NetworkConnection connection
        {
            get { return m_Connection; }
        }

        public bool isConnected
        {
            get { return m_Connection != null && m_Connection.isConnected; }
        }

        public string serverIp
        {
            get { return m_ServerIp; }
        }

        public int serverPort
        {
            get { return m_ServerPort; }
        }

        public Dictionary<short, NetworkMessageDelegate> handlers
        {
            get { return m_MessageHandlers; }
        }

        public ConnectionConfig connectionConfig
        {
            get { return m_Config; }
        }

        public bool Configure(ConnectionConfig config, int maxConnections)
        {
            m_Config = config;
            return true;
        }

        /// <summary>Installed on the current and any later connection.</summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_MessageHandlers[msgType] = handler;
            if (m_Connection != null)
            {
                m_Connection.RegisterHandler(msgType, handler);
            }
        }

        public void UnregisterHandler(short msgType)
        {
            m_MessageHandlers.Remove(msgType);
            if (m_Connection != null)
            {
                m_Connection.UnregisterHandler(msgType);
            }
        }

        /// <summary>
        /// Connects to the server: one listening on serverPort in this process is reached at once (the server gets its Connect message,
        /// then this client); any other over TCP, in the background: a later frame gives this client its Connect message, or, when no
        /// server answers within the config's ConnectTimeout and MaxConnectionAttempt, its Disconnect message.
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            m_ServerIp = serverIp;
            m_ServerPort = serverPort;
            m_ConnectAttempt++;

            if (NetworkServer.active && NetworkServer.listenPort == serverPort)
            {
                Connect(NetworkServer.AcceptLocalClient());
                return;
            }

            m_Connecting = true;
            TcpTransport.BeginConnect(this, m_ConnectAttempt, serverIp, serverPort, m_Config);
        }

        /// <summary>The TCP connect of the given attempt succeeded; false when this client gave up on that attempt meanwhile.</summary>
        internal bool OnTransportConnected(int attempt, NetworkConnection openConnection)
        {
            if (attempt != m_ConnectAttempt || !s_Clients.Contains(this))
            {
                return false;
            }

            m_Connecting = false;
            Connect(openConnection);
            return true;
        }

        /// <summary>The TCP connect of the given attempt failed: this client gets its Disconnect message.</summary>
        internal void OnTransportConnectFailed(int attempt, string error)
        {
            if (attempt != m_ConnectAttempt || !s_Clients.Contains(this))
            {
                return;
            }

            m_Connecting = false;
            Debug.LogWarning("NetworkClient: can't connect to " + m_ServerIp + ":" + m_ServerPort + ": " + error);
            m_Connection = new NetworkConnection();
            m_Connection.address = m_ServerIp;
            InstallHandlers(m_Connection);
            m_Connection.InvokeHandlerNoData(MsgType.Disconnect);
        }

        /// <summary>Takes an open connection to a server: installs this client's handlers on it and calls its Connect handler.</summary>
        public void Connect(NetworkConnection openConnection)
        {
            m_Connection = openConnection;
            InstallHandlers(m_Connection);
            m_Connection.InvokeHandlerNoData(MsgType.Connect);
        }

        private void InstallHandlers(NetworkConnection conn)
        {
            foreach (KeyValuePair<short, NetworkMessageDelegate> kv in m_MessageHandlers)
            {
                conn.RegisterHandler(kv.Key, kv.Value);
            }
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return SendByChannel(msgType, msg, Channels.DefaultReliable);
        }

        public bool SendUnreliable(short msgType, MessageBase msg)
        {
            return SendByChannel(msgType, msg, Channels.DefaultUnreliable);
        }

        public bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            if (m_Connection == null)
            {
                Debug.LogError("NetworkClient SendByChannel with no connection");
                return false;
            }
            return m_Connection.SendByChannel(msgType, msg, channelId);
        }

        /// <summary>Closes the connection; a TCP connect still running is given up.</summary>
        public void Disconnect()
        {
            m_ConnectAttempt++;
            m_Connecting = false;
            if (m_Connection != null)
            {
                m_Connection.Disconnect();
                m_Connection.Dispose();
                m_Connection = null;
            }
        }

        public void Shutdown()
        {
            Disconnect();
            s_Clients.Remove(this);
        }
    }
}
