// Stand-in for the engine's network transport under a NetworkConnection (UnityEngine.Networking): one connection over a TCP socket to
// another process. A message goes out as a frame [short msgType][byte channel][int length][payload]; a background reader thread queues
// the frames that arrive, and Pump (on the main thread, during the frame) hands them to the connection's handlers. A heartbeat frame is
// sent every ConnectionConfig.PingTimeout ms; when nothing arrived for DisconnectTimeout ms the connection closes as timed out.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class TcpConnection : NetworkConnection
    {
        /// <summary>The frame type of a heartbeat: never delivered to a handler.</summary>
        private const short k_HeartbeatType = 0;
        private const int k_HeaderSize = 7;
        /// <summary>A frame announcing more than this is taken as a broken stream.</summary>
        private const int k_MaxPayloadSize = 64 * 1024 * 1024;

        private struct Frame
        {
            public short MsgType;
            public byte Channel;
            public byte[] Payload;
        }

        private readonly Socket m_Socket;
        private readonly NetworkStream m_Stream;
        private readonly object m_WriteLock = new object();
        private readonly ConcurrentQueue<Frame> m_Received = new ConcurrentQueue<Frame>();
        private readonly Stopwatch m_Clock = Stopwatch.StartNew();
        private readonly ConnectionConfig m_Config;
        private readonly Thread m_ReaderThread;
        private Timer m_HeartbeatTimer;

        private long m_LastReceivedMs;
        private long m_LastSentMs;
        private volatile bool m_StreamClosed;
        private volatile bool m_Closing;

        /// <summary>Takes an open socket; the connection is open at once and starts reading.</summary>
        public TcpConnection(Socket socket, ConnectionConfig config, int networkHostId)
        {
            m_Socket = socket;
            m_Socket.NoDelay = true;
            m_Stream = new NetworkStream(socket, true);
            m_Config = config ?? new ConnectionConfig();

            IPEndPoint remote = socket.RemoteEndPoint as IPEndPoint;
            Initialize(remote != null ? remote.Address.ToString() : "unknown", networkHostId, NextConnectionId());

            m_ReaderThread = new Thread(ReadLoop);
            m_ReaderThread.IsBackground = true;
            m_ReaderThread.Name = "TcpConnection reader " + connectionId;
            m_ReaderThread.Start();

            int pingMs = (int)Math.Max(50u, m_Config.PingTimeout);
            m_HeartbeatTimer = new Timer(OnHeartbeat, null, pingMs, pingMs);
        }

        #region Sending
        /// <summary>Writes the frame to the socket; false when the socket is closed or the write fails.</summary>
        public override bool TransportSend(short msgType, byte[] payload, int channelId)
        {
            return WriteFrame(msgType, (byte)channelId, payload ?? new byte[0]);
        }

        private bool WriteFrame(short msgType, byte channel, byte[] payload)
        {
            if (m_StreamClosed || m_Closing)
            {
                return false;
            }

            byte[] frame = new byte[k_HeaderSize + payload.Length];
            frame[0] = (byte)(msgType & 0xff);
            frame[1] = (byte)((msgType >> 8) & 0xff);
            frame[2] = channel;
            frame[3] = (byte)(payload.Length & 0xff);
            frame[4] = (byte)((payload.Length >> 8) & 0xff);
            frame[5] = (byte)((payload.Length >> 16) & 0xff);
            frame[6] = (byte)((payload.Length >> 24) & 0xff);
            Buffer.BlockCopy(payload, 0, frame, k_HeaderSize, payload.Length);

            try
            {
                lock (m_WriteLock)
                {
                    m_Stream.Write(frame, 0, frame.Length);
                    Interlocked.Exchange(ref m_LastSentMs, m_Clock.ElapsedMilliseconds);
                }
                return true;
            }
            catch (IOException)
            {
                // The stream broke: the reader thread sees it too and the connection closes in the next Pump.
                m_StreamClosed = true;
                return false;
            }
            catch (ObjectDisposedException)
            {
                m_StreamClosed = true;
                return false;
            }
        }

        private void OnHeartbeat(object state)
        {
            long now = m_Clock.ElapsedMilliseconds;
            if (now - Interlocked.Read(ref m_LastSentMs) >= m_Config.PingTimeout)
            {
                WriteFrame(k_HeartbeatType, (byte)Channels.DefaultUnreliable, new byte[0]);
            }
        }
        #endregion

        #region Receiving
        private void ReadLoop()
        {
            byte[] header = new byte[k_HeaderSize];
            try
            {
                while (!m_Closing)
                {
                    if (!ReadExactly(header, k_HeaderSize))
                    {
                        break;
                    }

                    short msgType = (short)(header[0] | (header[1] << 8));
                    byte channel = header[2];
                    int length = header[3] | (header[4] << 8) | (header[5] << 16) | (header[6] << 24);
                    if (length < 0 || length > k_MaxPayloadSize)
                    {
                        break;
                    }

                    byte[] payload = new byte[length];
                    if (!ReadExactly(payload, length))
                    {
                        break;
                    }

                    Interlocked.Exchange(ref m_LastReceivedMs, m_Clock.ElapsedMilliseconds);
                    if (msgType != k_HeartbeatType)
                    {
                        m_Received.Enqueue(new Frame { MsgType = msgType, Channel = channel, Payload = payload });
                    }
                }
            }
            catch (IOException)
            {
                // The other end went away or the socket was closed here: the stream ends.
            }
            catch (ObjectDisposedException)
            {
                // Closed here while reading: the stream ends.
            }
            m_StreamClosed = true;
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = m_Stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Main thread, once a frame: delivers the queued messages in order; then, if the stream ended or nothing arrived for
        /// DisconnectTimeout ms, closes this end and calls its Disconnect handler.
        /// </summary>
        public void Pump()
        {
            Frame frame;
            while (isConnected && m_Received.TryDequeue(out frame))
            {
                TransportReceive(frame.MsgType, frame.Payload, frame.Channel);
            }

            if (!isConnected)
            {
                return;
            }

            if (m_StreamClosed && m_Received.IsEmpty)
            {
                CloseSocket();
                TransportDisconnected();
                return;
            }

            long silentMs = m_Clock.ElapsedMilliseconds - Interlocked.Read(ref m_LastReceivedMs);
            if (silentMs > m_Config.DisconnectTimeout)
            {
                Debug.LogWarning("TcpConnection " + connectionId + " (" + address + "): nothing received for " + silentMs + " ms, timed out");
                CloseSocket();
                TransportDisconnected();
            }
        }
        #endregion

        #region Closing
        /// <summary>The network went away under the connection: the socket closes and the next Pump ends the connection as broken.</summary>
        internal void Break()
        {
            CloseSocket();
        }

        /// <summary>This end closed: the socket closes, so the other end's reader sees the stream end.</summary>
        protected override void TransportDisconnect()
        {
            CloseSocket();
        }

        private void CloseSocket()
        {
            if (m_Closing)
            {
                return;
            }

            m_Closing = true;
            if (m_HeartbeatTimer != null)
            {
                m_HeartbeatTimer.Dispose();
                m_HeartbeatTimer = null;
            }

            lock (m_WriteLock)
            {
                if (!m_StreamClosed)
                {
                    try
                    {
                        m_Socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException e)
                    {
                        // Already reset by the other end: closing below is all that is left to do.
                        Debug.Log("TcpConnection " + connectionId + ": shutdown after reset (" + e.SocketErrorCode + ")");
                    }
                }
                m_Stream.Close();
            }
            m_StreamClosed = true;
        }

        protected override void Dispose(bool disposing)
        {
            CloseSocket();
            base.Dispose(disposing);
        }
        #endregion
    }
}
