// Stand-in for the engine's NetworkServer (UnityEngine.Networking): the server's connections and the handlers installed on each of them.
// Listening accepts in-process clients (NetworkClient.Connect to the listening port), TCP connections from other processes (TcpTransport,
// on 127.0.0.1 unless Listen is given another address; not with dontListen) and connections added by another transport.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        private static bool s_Active;
        private static int s_ListenPort;
        private static string s_ListenAddress = string.Empty;
        private static ConnectionConfig s_Config;
        private static int s_MaxConnections;

        public static bool active
        {
            get { return s_Active; }
        }

        /// <summary>The port listened on (the one taken, when Listen was given 0).</summary>
        public static int listenPort
        {
            get { return s_ListenPort; }
        }

        /// <summary>The address TCP connections are accepted on; empty when not listening over TCP.</summary>
        public static string listenAddress
        {
            get { return s_ListenAddress; }
        }

        /// <summary>As the engine: no network listening, only clients of this process connect.</summary>
        public static bool dontListen { get; set; }

        /// <summary>The settings of the connections accepted from now on (timeouts) and how many may be open at once (0: any).</summary>
        public static bool Configure(ConnectionConfig config, int maxConnections)
        {
            s_Config = config;
            s_MaxConnections = maxConnections;
            return true;
        }

        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return s_Connections.AsReadOnly(); }
        }

        public static Dictionary<short, NetworkMessageDelegate> handlers
        {
            get { return s_Handlers; }
        }

        public static bool Listen(int serverPort)
        {
            return Listen(IPAddress.Loopback, serverPort);
        }

        public static bool Listen(string ipAddress, int serverPort)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ipAddress, out address))
            {
                Debug.LogError("NetworkServer: not an IP address: " + ipAddress);
                return false;
            }
            return Listen(address, serverPort);
        }

        private static bool Listen(IPAddress address, int serverPort)
        {
            if (dontListen)
            {
                s_ListenPort = serverPort;
                s_ListenAddress = string.Empty;
                s_Active = true;
                return true;
            }

            int boundPort;
            if (!TcpTransport.StartListening(address, serverPort, s_Config, s_MaxConnections, out boundPort))
            {
                return false;
            }

            s_ListenPort = boundPort;
            s_ListenAddress = address.ToString();
            s_Active = true;
            return true;
        }

        /// <summary>Installed on every current and future connection.</summary>
        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_Handlers[msgType] = handler;
            foreach (NetworkConnection conn in s_Connections)
            {
                conn.RegisterHandler(msgType, handler);
            }
        }

        public static void UnregisterHandler(short msgType)
        {
            s_Handlers.Remove(msgType);
            foreach (NetworkConnection conn in s_Connections)
            {
                conn.UnregisterHandler(msgType);
            }
        }

        /// <summary>Adds an open connection: the server's handlers are installed on it, then its Connect handler is called.</summary>
        public static bool AddExternalConnection(NetworkConnection conn)
        {
            if (conn == null || s_Connections.Contains(conn))
            {
                return false;
            }

            s_Connections.Add(conn);
            foreach (KeyValuePair<short, NetworkMessageDelegate> kv in s_Handlers)
            {
                conn.RegisterHandler(kv.Key, kv.Value);
            }
            conn.Disconnected += OnConnectionDisconnected;
            conn.InvokeHandlerNoData(MsgType.Connect);
            return true;
        }

        /// <summary>Accepts a client of this process: returns the client's end of a new pair whose server end is added here.</summary>
        internal static NetworkConnection AcceptLocalClient()
        {
            NetworkConnection serverEnd;
            NetworkConnection clientEnd;
            NetworkConnection.CreateLocalPair(out serverEnd, out clientEnd);
            AddExternalConnection(serverEnd);
            return clientEnd;
        }

        private static void OnConnectionDisconnected(NetworkConnection conn)
        {
            conn.Disconnected -= OnConnectionDisconnected;
            s_Connections.Remove(conn);
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool result = true;
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                if (conn.isConnected)
                {
                    result &= conn.Send(msgType, msg);
                }
            }
            return result;
        }

        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = s_Connections.Find(c => c.connectionId == connectionId);
            if (conn == null)
            {
                Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
                return false;
            }
            return conn.Send(msgType, msg);
        }

        public static void DisconnectAll()
        {
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                conn.Disconnect();
                conn.Dispose();
            }
            s_Connections.Clear();
        }

        /// <summary>Closes every connection, stops listening and forgets the handlers.</summary>
        public static void Shutdown()
        {
            TcpTransport.StopListening();
            DisconnectAll();
            s_Handlers.Clear();
            s_Active = false;
            s_ListenPort = 0;
            s_ListenAddress = string.Empty;
        }
    }
}
