// Stand-in for the engine's NetworkTransport (UnityEngine.Networking): answers about connections as the transport would; writes go out at
// once, so no send queue builds up. Pump (no engine counterpart) delivers what the TCP transport received: NetworkManager.Update calls it
// once a frame; a program or test that uses the networking without a NetworkManager calls it itself.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        private static readonly Dictionary<long, NetworkConnection> s_Connections = new Dictionary<long, NetworkConnection>();

        private static long Key(int hostId, int connectionId)
        {
            return ((long)hostId << 32) | (uint)connectionId;
        }

        internal static void RegisterConnection(NetworkConnection conn)
        {
            lock (s_Connections)
            {
                s_Connections[Key(conn.hostId, conn.connectionId)] = conn;
            }
        }

        internal static void UnregisterConnection(NetworkConnection conn)
        {
            lock (s_Connections)
            {
                long key = Key(conn.hostId, conn.connectionId);
                NetworkConnection known;
                if (s_Connections.TryGetValue(key, out known) && known == conn)
                {
                    s_Connections.Remove(key);
                }
            }
        }

        /// <summary>The address of an open connection; error is WrongConnection when it is unknown or closed.</summary>
        public static string GetConnectionInfo(int hostId, int connectionId, out int port, out ulong network, out ushort dstNode, out byte error)
        {
            port = 0;
            network = ulong.MaxValue;
            dstNode = 0;

            NetworkConnection conn;
            lock (s_Connections)
            {
                s_Connections.TryGetValue(Key(hostId, connectionId), out conn);
            }

            if (conn == null || !conn.isConnected)
            {
                error = (byte)NetworkError.WrongConnection;
                return string.Empty;
            }

            error = (byte)NetworkError.Ok;
            return conn.address;
        }

        /// <summary>Main thread, during the frame: accepted connections, finished connects and received messages are handed over.</summary>
        public static void Pump()
        {
            TcpTransport.Pump();
        }

        /// <summary>Messages are handed over when sent, so no queue builds up.</summary>
        public static int GetOutgoingMessageQueueSize(int hostId, out byte error)
        {
            error = (byte)NetworkError.Ok;
            return 0;
        }
    }
}
