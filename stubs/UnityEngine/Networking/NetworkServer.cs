// Stand-in for the engine's NetworkServer (UnityEngine.Networking): the server's connections and the handlers installed on each of them.
// Listening accepts in-process clients (NetworkClient.Connect to the listening port) and connections added by another transport.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        private static bool s_Active;
        private static int s_ListenPort;

        public static bool active
        {
            get { return s_Active; }
        }

        public static int listenPort
        {
            get { return s_ListenPort; }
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
            s_ListenPort = serverPort;
            s_Active = true;
            return true;
        }

        public static bool Listen(string ipAddress, int serverPort)
        {
            return Listen(serverPort);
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

        public static void ClearHandlers()
        {
            s_Handlers.Clear();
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

        public static void RemoveExternalConnection(int connectionId)
        {
            NetworkConnection conn = s_Connections.Find(c => c.connectionId == connectionId);
            if (conn != null)
            {
                conn.Disconnected -= OnConnectionDisconnected;
                s_Connections.Remove(conn);
            }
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
            DisconnectAll();
            s_Handlers.Clear();
            s_Active = false;
            s_ListenPort = 0;
        }
    }
}
