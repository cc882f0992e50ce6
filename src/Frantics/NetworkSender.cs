using System;
using System.Linq;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;
using UnityEngine.Networking;
using Frantics.Core;

namespace Frantics
{
    /// <summary>
    /// Sends network messages to the selected client.
    /// </summary>
    public class NetworkSender
    {
        #region Variables
        private static NetworkSender m_Instance;

        private const string SERVER_GUID = "-1";
        // Maps messages to a class/struct type, and in which scene it come from.
        // A message ID is constructed in such a way that the scene and message type will always have the same ID.
        private Dictionary<LevelMessageIdentifier, Type> m_MessageIdToEventType = new Dictionary<LevelMessageIdentifier, Type>();
        private Dictionary<byte, Dictionary<Type, LevelMessageIdentifier>> m_Keys = new Dictionary<byte, Dictionary<Type, LevelMessageIdentifier>>();
        private Dictionary<string, NetworkConnection> m_Connections = new Dictionary<string, NetworkConnection>();
        private Dictionary<NetworkConnection, string> m_ConnectionsToGuid = new Dictionary<NetworkConnection, string>();
        private Dictionary<string, NetworkConnection> m_PendingConnections = new Dictionary<string, NetworkConnection>();

        #endregion

        #region Registration network messages
        private class LevelMessageIdentifier
        {
            public byte LevelId;
            public byte MessageTypeInLevelId;
            public bool DeliverWhenPaused = true;

            public static short GetMessageId(byte levelId, byte messageType)
            {
                // Ids are 100 per level, offset by one, e.g. level 0 message 3 gives 103 and level
                // 2 message 5 gives 305. More than 100 types in one level would collide with the
                // next level's ids.
                return (short)((100 * (levelId + 1)) + messageType);
            }

            public short GetId()
            {
                return GetMessageId(LevelId, MessageTypeInLevelId);
            }

            /// <summary>
            /// The hash is the message id itself, so two identifiers with the same level and type
            /// index are equal regardless of DeliverWhenPaused.
            /// </summary>
            public override int GetHashCode()
            {
                return GetMessageId(LevelId, MessageTypeInLevelId);
            }

            public override bool Equals(object obj)
            {
                LevelMessageIdentifier otherId = obj as LevelMessageIdentifier;
                if (otherId == null)
                    return false;

                return otherId.GetHashCode() == this.GetHashCode();
            }
        }

        /// <summary>
        /// Unreliable is faster and more likely to drop a message.
        /// Use it whenever possible.
        /// Good for things like position and speed updates or events that are repeated.
        /// E.g. use it when the client sends steering input, because
        /// if a packet is dropped the latest input will overwrite it
        /// or use it when the server sends info on where a monster is located
        /// because the next update will override it.
        /// Use reliable only when it relays important info or events.
        /// E.g. Use it when the client wants to equip a weapon or
        /// when the server announces you just died.
        /// </summary>
        public enum Channel
        {
            /// <summary>
            /// Reliable = delivery is guaranteed
            /// </summary>
            Reliable = 0, //Reliable = delivery is guaranteed
            /// <summary>
            /// Unreliable = delivery is not guaranteed, but faster. Use where appropriate.
            /// </summary>
            Unreliable = 1 // Unreliabe = delivery is not guaranteed, but faster. Use where appropriate.
        }

        private byte NextMessageTypeIdForLevel(byte levelId)
        {
            // The next index is the number of types already registered for the level, so ids
            // depend on registration order and every device must register in the same order.
            return (byte)GetKeysForLevelId(levelId).Count;
        }

        private Dictionary<Type, LevelMessageIdentifier> GetKeysForLevelId(byte levelId)
        {
            if (!m_Keys.ContainsKey(levelId))
                m_Keys[levelId] = new Dictionary<Type, LevelMessageIdentifier>();

            return m_Keys[levelId];
        }

        /// <summary>
        /// Registers levels and their network messages that must be recieved through the server. 
        /// Should be registered in Level class, but can be registered anywhere really.
        /// Should be unregistered when level is destroyed!
        /// </summary>
        /// <param name="T">The class/struct descriptor for the message to send. (See ClientServerMessage)</param>
        /// <param name="levelId">The level/scene constant to separate messages with the same ID.</param>
        public void RegisterMessage<T, U>(byte levelId, bool deliverWhenPaused = true) where T : MessageBase where U : INetworkEvent, new()
        {
            LevelMessageIdentifier messageIdentifier = new LevelMessageIdentifier();
            messageIdentifier.LevelId = levelId;
            // The index is taken before the duplicate check, but it is stored only if the type is
            // new.
            messageIdentifier.MessageTypeInLevelId = NextMessageTypeIdForLevel(levelId);
            messageIdentifier.DeliverWhenPaused = deliverWhenPaused;

            D.NetLog("Register message " + messageIdentifier.MessageTypeInLevelId + " for level with ID = " + levelId);

            Dictionary<Type, LevelMessageIdentifier> keysForLevel = GetKeysForLevelId(levelId);
            if (keysForLevel.ContainsKey(typeof(T)))
            {
                D.NetError("Multiple registrations for same message type " + typeof(T));
                return;
            }

            m_MessageIdToEventType[messageIdentifier] = typeof(U);
            keysForLevel[typeof(T)] = messageIdentifier;

            // Already registered connections get handlers for the new message as well; All is used
            // only to visit every entry.
            m_Connections.All(kv => {
                UpdateConnectionHandlers(kv.Value);
                return true;
            });
        }

        /// <summary>
        /// Sends message to one client through the server.
        /// It might not go through if client opens/closes.
        /// </summary>
        /// <param name="levelId">The level/scene constant to separate messages with the same ID.</param>
        /// <param name="message">Message content. (See ClientServerMessage)</param>
        /// <param name="playerGuid">Receiving player's GUID.</param>
        public void SendMessageToClient(byte levelId, MessageBase message, string playerGuid, Channel channel = Channel.Reliable)
        {
            if (!m_Keys.ContainsKey(levelId))
            {
                D.NetError("No level messages registered! You need to call RegisterMessage()");
                return;
            }

            // Throws if this message type was not registered for the level.
            LevelMessageIdentifier messageIdentifier = m_Keys[levelId][message.GetType()];

            // Players controlled by AI, including disconnected players still in game, have no
            // connection, so the event is raised on this device instead of being sent.
            if (MyNetworkManager.Instance.HasPlayer(playerGuid) && MyNetworkManager.Instance.GetPlayerData(playerGuid).IsControlledByAI)
            {
                // AI-controlled players get the event raised locally instead
                if (!m_MessageIdToEventType.ContainsKey(messageIdentifier))
                {
                    D.NetWarning("No handler registered for type " + messageIdentifier.GetId());
                    return;
                }

                Type eventType = m_MessageIdToEventType[messageIdentifier];
                INetworkEvent networkEvent = (INetworkEvent)Activator.CreateInstance(eventType);
                networkEvent.SetMessage(message);
                networkEvent.SetPlayerGuid(playerGuid);
                KNEvents.Instance.Raise(networkEvent);
            }
            else
            {
                // Messages to unknown or closed connections are dropped without a log.
                NetworkConnection playerConnection = m_Connections.ContainsKey(playerGuid) ? m_Connections[playerGuid] : null;

                if (playerConnection != null && playerConnection.isConnected)
                {
                    playerConnection.SendByChannel(messageIdentifier.GetId(), message, (int)channel);
                }

            }
        }

        /// <summary>
        /// Sends message to all connection through the server.
        /// It might not go through if anyclient opens/closes.
        /// </summary>
        /// <param name="levelId">The level/scene constant to separate messages with the same ID.</param>
        /// <param name="message">Message content. (See ClientServerMessage)</param>
        public void SendMessageToAllClients(byte levelId, MessageBase message, Channel channel = Channel.Reliable)
        {
            // Without connections the lookup below is skipped, so an unregistered level does not
            // throw here.
            if (m_Connections.Count == 0) // this happens when running in LOCAL MODE
            {
                return;
            }

            LevelMessageIdentifier messageIdentifier = m_Keys[levelId][message.GetType()];

            foreach (NetworkConnection connection in m_Connections.Values)
            {
                // Connections still waiting for initialization receive nothing from broadcasts.
                if (connection != null && connection.isConnected && !m_PendingConnections.ContainsValue(connection))
                {
                    connection.SendByChannel(messageIdentifier.GetId(), message, (int)channel);
                }
            }
        }

        public NetworkConnection GetConnectionToServer()
        {
            if (!m_Connections.ContainsKey(SERVER_GUID))
            {
                D.NetWarning("No server connection!");
                return null;
            }

            return m_Connections[SERVER_GUID];
        }

        /// <summary>
        /// Sends message try to server.
        /// It might not go through if server opens/closes.
        /// </summary>
        /// <param name="message">Message content. (See ClientServerMessage)</param>
        public void SendMessageToServer(byte levelId, MessageBase message, Channel channel = Channel.Reliable)
        {
            if (!m_Connections.ContainsKey(SERVER_GUID))
            {
                D.NetWarning("No server GUID!");
                return;
            }

            NetworkConnection serverConnection = m_Connections[SERVER_GUID];
            if (serverConnection != null && serverConnection.isConnected && m_Keys.ContainsKey(levelId)) // don't send messages if scene is not active in this client.
            {
                var type = message.GetType();

                // The error is only logged; the lookup below still throws for an unregistered
                // type.
                if (!m_Keys[levelId].ContainsKey(type))
                {
                    Debug.LogError("No message type for type " + type +" for level id " + levelId);
                }

                var idForMessage = m_Keys[levelId][type];

                // SendByChannel returns false when the message cannot be queued; only an outgoing
                // queue above the configured maximum leads to a forced disconnect.
                bool failed = !serverConnection.SendByChannel(idForMessage.GetId(), message, (int)channel);

                if (failed)
                {
                    byte error;
                    int outgoingMessageQueueSize = NetworkTransport.GetOutgoingMessageQueueSize(serverConnection.hostId, out error);
                    if (outgoingMessageQueueSize > MyNetworkManager.Instance.connectionConfig.MaxSentMessageQueueSize)
                    {
                        D.NetError("Unable to send anymore messages, queue full.");
                        MyNetworkManager.Instance.ForceDisconnect(false, false, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
                    }
                }

            }
            else
            {
                D.NetWarning("No levelId " + levelId + " or conn: " + serverConnection);
            }
        }


        #endregion

        #region Connection management
        /// <summary>
        /// Clears connections but keeps message registrations, so they apply to connections
        /// registered later.
        /// </summary>
        public void UnregisterAllClients()
        {
            D.NetLog("Unregister All Clients. Timestamp = " + Time.realtimeSinceStartup);
            m_Connections.Clear();
            m_ConnectionsToGuid.Clear();
            m_PendingConnections.Clear();
        }

        public void UnregisterAll()
        {
            D.NetLog("Unregister All. Timestamp = " + Time.realtimeSinceStartup);
            m_MessageIdToEventType.Clear();
            m_Keys.Clear();
            m_Connections.Clear();
            m_ConnectionsToGuid.Clear();
            m_PendingConnections.Clear();
        }

        /// <summary>
        /// Unregisters the level.
        /// </summary>
        /// <param name="levelId">The level/scene constant to separate messages with the same ID.</param>
        public void UnregisterLevel(byte levelId)
        {
            D.NetLog("Unregister Level with ID = " + levelId + ". Timestamp = " + Time.realtimeSinceStartup);
            // The emptied per-level dictionary stays in m_Keys, so type indexes for the level
            // start again at 0 on the next registration.
            var keysForLevel = GetKeysForLevelId(levelId);
            foreach(var kv in keysForLevel)
            {
                var id = kv.Value;
                m_MessageIdToEventType.Remove(id);
            } 
            keysForLevel.Clear();
        }

        public void RegisterConnection(NetworkConnection c, string guid = SERVER_GUID, bool pendingInitialization = false)
        {
            if (c == null)
                D.NetError("Null connection for guid " + guid);

            // Only a different connection under the same guid is replaced; an open one is
            // disconnected and removed first.
            if (m_Connections.ContainsKey(guid) && m_Connections[guid] != c)
            {
                // the previous connection must be closed, or it should be assigned a new guid :(
                NetworkConnection previousConn = m_Connections[guid];
                if (previousConn.isConnected)
                {
                    D.NetError("Closing already established connection that would be replaced! GUID: " + guid);
                    CleanupConnection(previousConn);
                }
            }

            m_Connections[guid] = c;
            m_ConnectionsToGuid[c] = guid;
            if (pendingInitialization)
                m_PendingConnections.Add(guid, c);
            UpdateConnectionHandlers(c);

            D.NetLog("Connection registered. Amount of connections = " + m_Connections.Count);
        }

        /// <summary>
        /// The getter also logs every time it is read.
        /// </summary>
        public int PendingInitializationConnectionCount
        {
            get
            {
                D.NetLog("Number of connections = " + m_Connections.Count + ". Pending connections: = " + m_PendingConnections.Count);
                return m_PendingConnections.Count;
            }
        }

        public void CheckConnections()
        {
            if (m_Connections != null && m_Connections.Count > 0)
            {
                foreach (var kv in m_Connections)
                {
                    // These values are overwritten by the out parameters.
                    int hostId = MyNetworkManager.Instance.networkPort;
                    ulong connectionId;
                    ushort channelId;
                    byte error = 0;

                    NetworkTransport.GetConnectionInfo(kv.Value.hostId, kv.Value.connectionId, out hostId, out connectionId, out channelId, out error);
                    // The first connection reporting an error disconnects everything and stops the
                    // check.
                    if (error != 0)
                    {
                        D.NetError("Connection error! " + ((NetworkError)error).ToString());
                        MyNetworkManager.Instance.ForceDisconnect(false, true, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
                        return;
                    }
                }
            }
        }

        public void CleanupConnection(NetworkConnection c)
        {
            if (c == null)
                return;

            if (c.isConnected)
                c.Disconnect();

            if (m_ConnectionsToGuid.ContainsKey(c))
                m_ConnectionsToGuid.Remove(c);

            if (m_Connections.ContainsValue(c))
            {
                // First finds the guid by value; one connection is expected under at most one
                // guid.
                var pair = m_Connections.First(kv => kv.Value == c);
                m_Connections.Remove(pair.Key);
            }

            if (m_PendingConnections.ContainsValue(c))
            {
                var pair = m_PendingConnections.First(kv => kv.Value == c);
                m_PendingConnections.Remove(pair.Key);
            }
        }

        public NetworkConnection GetConnectionForGuid(string guid)
        {
            if (!m_Connections.ContainsKey(guid))
                return null;

            return m_Connections[guid];
        }

        /// <summary>
        /// Throws if oldGuid has no connection. Pending state is dropped, so the connection counts
        /// as initialized after the rename.
        /// </summary>
        public void ChangeConnectionGuid(string oldGuid, string guid)
        {
            if (m_PendingConnections.ContainsKey(oldGuid))
                m_PendingConnections.Remove(oldGuid);

            var connection = m_Connections[oldGuid];

            if (m_Connections.ContainsKey(guid) && m_Connections[guid] != connection)
            {
                // the previous connection must be closed, or it should be assigned a new guid :(
                NetworkConnection previousConn = m_Connections[guid];
                if (previousConn.isConnected)
                {
                    D.NetWarning("Closing already established connection that would be replaced! This should not happen! GUID: " + guid);
                    D.NetWarning("Connection to close: " + previousConn);
                    D.NetWarning("Connection to keep: " + connection);
                    CleanupConnection(previousConn);
                }
            }

            m_ConnectionsToGuid[connection] = guid;
            m_Connections.Remove(oldGuid);
            m_Connections[guid] = connection;

            // Handlers are registered again; they read the guid through m_ConnectionsToGuid when a
            // message arrives.
            UpdateConnectionHandlers(connection);
        }

        public void UnregisterAndDisconnectConnection(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                D.NetError("Trying to disconnect player with empty GUID: " + guid);
                return;
            }

            if (m_PendingConnections.ContainsKey(guid))
                m_PendingConnections.Remove(guid);

            if (!m_Connections.ContainsKey(guid))
            {
                D.NetError("Trying to disconnect player: " + guid + " without connection!");
                return;
            }

            var connection = m_Connections[guid];

            // The pending and lookup entries are removed before Disconnect.
            m_ConnectionsToGuid.Remove(connection);
            m_Connections.Remove(guid);

            connection.Disconnect();
        }

        /// <summary>
        /// Requests the connection information.
        /// </summary>
        public string GuidFromConnection(NetworkConnection c)
        {
            return  m_ConnectionsToGuid.ContainsKey(c) ?  m_ConnectionsToGuid[c] : null;
        }

        #endregion Connection managment

        #region Singleton Managment
        public static NetworkSender Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new NetworkSender();
                }

                return m_Instance;
            }
        }
        #endregion Singleton Managment

        // --------------------------------------------------------------------

        #region Connection internal
        /// <summary>
        /// Updates the connection handlers with connection messages.
        /// </summary>
        /// <param name="c">The connection.</param>
        private void UpdateConnectionHandlers(NetworkConnection c)
        {
            if (c == null)
                return;

            // Every registered message of every level is installed on the connection, not only
            // those of the current level.
            foreach (var kv in m_Keys)
            {
                foreach (var kv2 in kv.Value)
                {
                    // setup handler for built in breaking error due to overflow...
                    c.UnregisterHandler(MsgType.Error);
                    c.RegisterHandler(MsgType.Error, NetworkConnectionError);

                    LevelMessageIdentifier id = kv2.Value;
                    short messageTypeId = id.GetId();

                    // Unregistering first makes repeated calls for the same connection harmless.
                    c.UnregisterHandler(messageTypeId);
                    c.RegisterHandler(messageTypeId, x =>
                    {
                        if (!m_MessageIdToEventType.ContainsKey(id))
                        {
                            D.NetWarning("No handler registered for type " + id.GetId());
                            return;
                        }

                        // Messages registered with deliverWhenPaused false are dropped while time
                        // is paused, not queued.
                        if (!id.DeliverWhenPaused && TimeManager.Instance != null && TimeManager.Instance.IsPaused)
                        {
							D.NetWarning("Not delivering message " + id.GetId() + " because time is paused");
                            return;
                        }

                        Type eventType = m_MessageIdToEventType[id];
                        INetworkEvent networkEvent = (INetworkEvent)Activator.CreateInstance(eventType);
                        networkEvent.ParseFromNetworkMessage(x, x.reader);
                        // Throws if the connection was removed from m_ConnectionsToGuid before the
                        // message is handled.
                        networkEvent.SetPlayerGuid(m_ConnectionsToGuid[x.conn]);
                        KNEvents.Instance.Raise(networkEvent);
                    });
                }
            }
        }

        private void NetworkConnectionError(NetworkMessage netMsg)
        {
            D.NetError("\n\nError in networn connection! Timestamp = " + Time.realtimeSinceStartup);
           MyNetworkManager.Instance.ForceDisconnect(false, true, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
        }

        #endregion Connection internal
    }
}
