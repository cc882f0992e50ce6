// Stand-in for the engine's NetworkConnection (UnityEngine.Networking): one end of a connection. A sent message is serialized to its payload and
// handed to TransportSend; by default that gives it to the paired connection in this process (Peer), which looks up the handler registered on
// it and calls it with a NetworkMessage whose reader spans exactly the payload. Another transport overrides TransportSend/TransportDisconnect
// and calls TransportReceive/TransportDisconnected when bytes arrive.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection : IDisposable
    {
        private static int s_NextConnectionId = 1;

        private readonly Dictionary<short, NetworkMessageDelegate> m_MessageHandlers = new Dictionary<short, NetworkMessageDelegate>();
        private bool m_IsConnected;

        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public float lastMessageTime;
        public bool logNetworkMessages;

        /// <summary>The connection at the other end in this process, if any (see CreateLocalPair).</summary>
        public NetworkConnection Peer { get; set; }

        /// <summary>Raised once when the connection closes, from either end.</summary>
        public event Action<NetworkConnection> Disconnected;

        public bool isConnected
        {
            get { return m_IsConnected; }
        }

        public Dictionary<short, NetworkMessageDelegate> handlers
        {
            get { return m_MessageHandlers; }
        }

        /// <summary>Opens the connection under the given address and ids.</summary>
        public virtual void Initialize(string networkAddress, int networkHostId, int networkConnectionId)
        {
            address = networkAddress;
            hostId = networkHostId;
            connectionId = networkConnectionId;
            m_IsConnected = true;
            lastMessageTime = Time.realtimeSinceStartup;
            NetworkTransport.RegisterConnection(this);
        }

        /// <summary>Two open connections of this process, each the other's Peer.</summary>
        public static void CreateLocalPair(out NetworkConnection first, out NetworkConnection second)
        {
            first = new NetworkConnection();
            second = new NetworkConnection();
            first.Initialize("localhost", 0, NextConnectionId());
            second.Initialize("localhost", 0, NextConnectionId());
            first.Peer = second;
            second.Peer = first;
        }

        public static int NextConnectionId()
        {
            return System.Threading.Interlocked.Increment(ref s_NextConnectionId) - 1;
        }

        #region Handlers
        /// <summary>A handler registered again for the same type replaces the old one.</summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_MessageHandlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            m_MessageHandlers.Remove(msgType);
        }

        public bool InvokeHandlerNoData(short msgType)
        {
            return InvokeHandler(msgType, null, 0);
        }

        public bool InvokeHandler(short msgType, NetworkReader reader, int channelId)
        {
            NetworkMessageDelegate handler;
            if (!m_MessageHandlers.TryGetValue(msgType, out handler) || handler == null)
            {
                return false;
            }

            NetworkMessage netMsg = new NetworkMessage();
            netMsg.msgType = msgType;
            netMsg.conn = this;
            netMsg.reader = reader;
            netMsg.channelId = channelId;
            handler(netMsg);
            return true;
        }

        public bool InvokeHandler(NetworkMessage netMsg)
        {
            NetworkMessageDelegate handler;
            if (!m_MessageHandlers.TryGetValue(netMsg.msgType, out handler) || handler == null)
            {
                return false;
            }

            handler(netMsg);
            return true;
        }
        #endregion

        #region Sending
        public virtual bool Send(short msgType, MessageBase msg)
        {
            return SendByChannel(msgType, msg, Channels.DefaultReliable);
        }

        public virtual bool SendUnreliable(short msgType, MessageBase msg)
        {
            return SendByChannel(msgType, msg, Channels.DefaultUnreliable);
        }

        /// <summary>False when the connection is closed or the transport refuses the message.</summary>
        public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            if (!m_IsConnected)
            {
                return false;
            }

            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            return TransportSend(msgType, writer.ToArray(), channelId);
        }

        /// <summary>Hands one message to the other end. Default: delivered at once to Peer.</summary>
        public virtual bool TransportSend(short msgType, byte[] payload, int channelId)
        {
            NetworkConnection peer = Peer;
            if (peer == null || !peer.isConnected)
            {
                return false;
            }

            peer.TransportReceive(msgType, payload, channelId);
            return true;
        }
        #endregion

        #region Receiving
        /// <summary>One message arrived: its handler gets a reader over exactly the payload. An unknown type is logged as the engine does.</summary>
        public virtual void TransportReceive(short msgType, byte[] payload, int channelId)
        {
            lastMessageTime = Time.realtimeSinceStartup;

            if (logNetworkMessages)
            {
                Debug.Log("ConnectionRecv con:" + connectionId + " msgType:" + msgType + " content:" + (payload != null ? payload.Length : 0));
            }

            NetworkReader reader = new NetworkReader(payload);
            try
            {
                if (!InvokeHandler(msgType, reader, channelId))
                {
                    Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
                }
            }
            catch (Exception e)
            {
                // As in the engine's receive loop: a failing handler is logged on the receiving side and does not reach the sender.
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Bytes framed as NetworkWriter.StartMessage/FinishMessage write them ([ushort size][short type][payload]), one or more messages.
        /// </summary>
        public virtual void TransportReceive(byte[] bytes, int numBytes, int channelId)
        {
            NetworkReader reader = new NetworkReader(bytes);
            while (reader.Position + 4 <= numBytes)
            {
                ushort size = reader.ReadUInt16();
                short msgType = reader.ReadInt16();
                byte[] payload = reader.ReadBytes(size);
                TransportReceive(msgType, payload, channelId);
            }
        }
        #endregion

        #region Disconnecting
        /// <summary>Closes this end; the other end gets its Disconnect message. This end gets none (as in the engine).</summary>
        public virtual void Disconnect()
        {
            if (!m_IsConnected)
            {
                return;
            }

            MarkClosed();
            TransportDisconnect();
            RaiseDisconnected();
        }

        /// <summary>Tells the other end that this end closed. Default: Peer.</summary>
        protected virtual void TransportDisconnect()
        {
            NetworkConnection peer = Peer;
            Peer = null;
            if (peer != null)
            {
                peer.TransportDisconnected();
            }
        }

        /// <summary>The other end closed: this end closes and its MsgType.Disconnect handler is called.</summary>
        public virtual void TransportDisconnected()
        {
            if (!m_IsConnected)
            {
                return;
            }

            MarkClosed();
            Peer = null;
            try
            {
                InvokeHandlerNoData(MsgType.Disconnect);
            }
            catch (Exception e)
            {
                // As in the engine's receive loop: logged on this side, not passed to the end that disconnected.
                Debug.LogException(e);
            }
            RaiseDisconnected();
        }

        private void MarkClosed()
        {
            m_IsConnected = false;
            isReady = false;
        }

        private void RaiseDisconnected()
        {
            Action<NetworkConnection> disconnected = Disconnected;
            if (disconnected != null)
            {
                disconnected(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            m_MessageHandlers.Clear();
            NetworkTransport.UnregisterConnection(this);
        }
        #endregion

        public override string ToString()
        {
            return string.Format("hostId: {0} connectionId: {1} isReady: {2} channel count: {3}", hostId, connectionId, isReady, 2);
        }
    }
}
