// Stand-in for the engine's ConnectionConfig and QosType (UnityEngine.Networking): a holder of the transport settings and channels.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public enum QosType
    {
        Unreliable = 0,
        UnreliableFragmented = 1,
        UnreliableSequenced = 2,
        Reliable = 3,
        ReliableFragmented = 4,
        ReliableSequenced = 5,
        StateUpdate = 6,
        ReliableStateUpdate = 7,
        AllCostDelivery = 8,
        UnreliableFragmentedSequenced = 9,
        ReliableFragmentedSequenced = 10
    }

    [Serializable]
    public class ConnectionConfig
    {
        private readonly List<QosType> m_Channels = new List<QosType>();

        public uint ResendTimeout { get; set; } = 1200;
        /// <summary>Milliseconds.</summary>
        public uint DisconnectTimeout { get; set; } = 2000;
        public uint ConnectTimeout { get; set; } = 2000;
        /// <summary>Milliseconds.</summary>
        public uint PingTimeout { get; set; } = 500;
        public byte MaxConnectionAttempt { get; set; } = 10;
        public ushort MaxSentMessageQueueSize { get; set; } = 512;

        /// <summary>Adds a channel and returns its id.</summary>
        public byte AddChannel(QosType value)
        {
            // This stub neither limits channels nor checks the QosType, unlike Unity, which
            // throws; here the 257th channel gets id 0.
            m_Channels.Add(value);
            return (byte)(m_Channels.Count - 1);
        }
    }
}
