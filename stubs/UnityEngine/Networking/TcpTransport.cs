// Stand-in for the engine's network transport (UnityEngine.Networking, the layer under NetworkServer and NetworkClient): TCP between
// processes. The server listens on a port (127.0.0.1 unless another address is given) and a background thread accepts; a client
// connects on a background thread (ConnectTimeout ms per attempt, MaxConnectionAttempt attempts, ResendTimeout ms apart). Everything that happens on those
// threads is queued and carried out by Pump on the main thread, during the frame (NetworkTransport.Pump, called by NetworkManager.Update):
// accepted sockets join NetworkServer, finished connects reach their NetworkClient, then every TcpConnection delivers what it received.
// While the stand-in device's Wi-Fi is off (Device.NetworkReachable), every connection breaks and connects fail.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    /// <summary>
    /// The engine's transport sends UDP datagrams and does its own acknowledging and resending.
    /// This stub uses TCP streams instead, so ordering, loss and disconnect timing follow TCP.
    /// </summary>
    internal static class TcpTransport
    {
        private const int k_ServerHostId = 0;
        private const int k_ClientHostId = 1;

        private class ConnectResult
        {
            public NetworkClient Client;
            public int Attempt;
            public Socket Socket;
            public ConnectionConfig Config;
            public string Error;
        }

        private static readonly List<TcpConnection> s_Connections = new List<TcpConnection>();
        private static readonly ConcurrentQueue<Socket> s_Accepted = new ConcurrentQueue<Socket>();
        private static readonly ConcurrentQueue<ConnectResult> s_ConnectResults = new ConcurrentQueue<ConnectResult>();

        private static TcpListener s_Listener;
        private static ConnectionConfig s_ServerConfig;
        private static int s_MaxConnections;

        static TcpTransport()
        {
            Engine.Resetting += Shutdown;
        }

        #region Server
        /// <summary>Starts listening; port 0 takes a free port. False (with the reason logged) when the address can't be bound.</summary>
        public static bool StartListening(IPAddress address, int port, ConnectionConfig config, int maxConnections, out int boundPort)
        {
            StopListening();
            boundPort = port;
            s_ServerConfig = config;
            s_MaxConnections = maxConnections;

            TcpListener listener = new TcpListener(address, port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer: can't listen on " + address + ":" + port + " (" + e.SocketErrorCode + ")");
                return false;
            }

            s_Listener = listener;
            boundPort = ((IPEndPoint)listener.LocalEndpoint).Port;

            Thread acceptThread = new Thread(() => AcceptLoop(listener));
            acceptThread.IsBackground = true;
            acceptThread.Name = "TcpTransport accept " + boundPort;
            acceptThread.Start();
            return true;
        }

        public static void StopListening()
        {
            if (s_Listener != null)
            {
                s_Listener.Stop();
                s_Listener = null;
            }

            Socket pending;
            while (s_Accepted.TryDequeue(out pending))
            {
                pending.Close();
            }
        }

        private static void AcceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    s_Accepted.Enqueue(listener.AcceptSocket());
                }
            }
            catch (SocketException)
            {
                // The listener was stopped: no more connections are accepted.
            }
            catch (ObjectDisposedException)
            {
                // The listener was stopped: no more connections are accepted.
            }
        }
        #endregion

        #region Client
        /// <summary>Connects in the background; the result reaches the client in a later Pump (see NetworkClient.OnTransportConnect).</summary>
        public static void BeginConnect(NetworkClient client, int attempt, string serverIp, int serverPort, ConnectionConfig config)
        {
            ConnectionConfig usedConfig = config ?? new ConnectionConfig();
            Thread connectThread = new Thread(() => s_ConnectResults.Enqueue(Connect(client, attempt, serverIp, serverPort, usedConfig)));
            connectThread.IsBackground = true;
            connectThread.Name = "TcpTransport connect " + serverIp + ":" + serverPort;
            connectThread.Start();
        }

        private static ConnectResult Connect(NetworkClient client, int attempt, string serverIp, int serverPort, ConnectionConfig config)
        {
            ConnectResult result = new ConnectResult { Client = client, Attempt = attempt, Config = config };
            if (!Device.NetworkReachable)
            {
                result.Error = "the network is unreachable (the device's Wi-Fi is off)";
                return result;
            }

            IPAddress[] addresses;
            try
            {
                addresses = ResolveAddresses(serverIp);
            }
            catch (SocketException e)
            {
                result.Error = "can't resolve " + serverIp + " (" + e.SocketErrorCode + ")";
                return result;
            }

            int attempts = Math.Max(1, (int)config.MaxConnectionAttempt);
            for (int i = 0; i < attempts; i++)
            {
                foreach (IPAddress address in addresses)
                {
                    Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        IAsyncResult pending = socket.BeginConnect(address, serverPort, null, null);
                        if (pending.AsyncWaitHandle.WaitOne((int)config.ConnectTimeout) && TryEndConnect(socket, pending, result))
                        {
                            result.Socket = socket;
                            result.Error = null;
                            return result;
                        }
                        if (result.Error == null)
                        {
                            result.Error = "no answer from " + address + ":" + serverPort + " within " + config.ConnectTimeout + " ms";
                        }
                    }
                    catch (SocketException e)
                    {
                        result.Error = address + ":" + serverPort + " " + e.SocketErrorCode;
                    }
                    socket.Close();
                }

                if (i + 1 < attempts)
                {
                    // As the engine resends its connect request: the next attempt after ResendTimeout.
                    Thread.Sleep((int)Math.Min(config.ResendTimeout, config.ConnectTimeout));
                }
            }
            return result;
        }

        private static bool TryEndConnect(Socket socket, IAsyncResult pending, ConnectResult result)
        {
            try
            {
                socket.EndConnect(pending);
                return true;
            }
            catch (SocketException e)
            {
                result.Error = "connect failed (" + e.SocketErrorCode + ")";
                return false;
            }
        }

        private static IPAddress[] ResolveAddresses(string serverIp)
        {
            IPAddress parsed;
            if (IPAddress.TryParse(serverIp, out parsed))
            {
                return new[] { parsed };
            }
            if (string.Equals(serverIp, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return new[] { IPAddress.Loopback };
            }
            return Dns.GetHostAddresses(serverIp);
        }
        #endregion

        #region Frame
        /// <summary>Main thread: new server connections, finished connects, then the messages of every connection, in that order.</summary>
        public static void Pump()
        {
            Socket accepted;
            while (s_Accepted.TryDequeue(out accepted))
            {
                AcceptOnMainThread(accepted);
            }

            ConnectResult result;
            while (s_ConnectResults.TryDequeue(out result))
            {
                if (result.Socket == null)
                {
                    result.Client.OnTransportConnectFailed(result.Attempt, result.Error);
                    continue;
                }

                TcpConnection conn = new TcpConnection(result.Socket, result.Config, k_ClientHostId);
                if (result.Client.OnTransportConnected(result.Attempt, conn))
                {
                    s_Connections.Add(conn);
                }
                else
                {
                    conn.Disconnect();
                    conn.Dispose();
                }
            }

            foreach (TcpConnection conn in s_Connections.ToArray())
            {
                if (!Device.NetworkReachable)
                {
                    conn.Break();
                }
                conn.Pump();
            }
            s_Connections.RemoveAll(c => !c.isConnected);
        }

        private static void AcceptOnMainThread(Socket socket)
        {
            if (!NetworkServer.active || s_Listener == null)
            {
                socket.Close();
                return;
            }

            if (s_MaxConnections > 0 && NetworkServer.connections.Count >= s_MaxConnections)
            {
                Debug.LogWarning("NetworkServer: refused a connection from " + socket.RemoteEndPoint + ", " + s_MaxConnections + " connections already");
                socket.Close();
                return;
            }

            TcpConnection conn = new TcpConnection(socket, s_ServerConfig, k_ServerHostId);
            s_Connections.Add(conn);
            NetworkServer.AddExternalConnection(conn);
        }

        /// <summary>Stops listening and closes every TCP connection (Engine.Reset).</summary>
        public static void Shutdown()
        {
            StopListening();
            foreach (TcpConnection conn in s_Connections.ToArray())
            {
                conn.Disconnect();
                conn.Dispose();
            }
            s_Connections.Clear();

            ConnectResult result;
            while (s_ConnectResults.TryDequeue(out result))
            {
                if (result.Socket != null)
                {
                    result.Socket.Close();
                }
            }
        }
        #endregion
    }
}
