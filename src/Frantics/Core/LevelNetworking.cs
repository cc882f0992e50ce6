/*
 * Defines the messages exchanged during a level and a component that registers them with the
 * shared NetworkSender under the level's id. On Awake the component injects its scene context and
 * reads LevelId from it. It then registers each message type together with the event type that
 * handles it. Every send goes through the cached sender tagged with LevelId, and destroying the
 * component unregisters everything for that level.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Carries a raw byte array as a length-prefixed block, so the reader gets back the same number of
/// bytes that were written.
/// </summary>
public class ByteArrayMessage : MessageBase
{
    public byte[] Value;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WriteBytesFull(Value);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Value = reader.ReadBytesAndSize();
    }
}

/// <summary>
/// Empty base type that the level messages below derive from; it adds no fields.
/// </summary>
public class LevelMessage : MessageBase
{
}

namespace Frantics.Core
{
    public class SabotagePlayerChoiceMessage : MessageBase
    {
        public string TargetPlayerGUID = string.Empty;
        public Boosts.BoostType SabotageType;

        /// <summary>
        /// Serialize and Deserialize must keep the same order: the GUID string first, then the
        /// boost type.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(TargetPlayerGUID);
            // The enum is sent as its int value and cast back on read, so both ends need the same
            // BoostType numbering.
            writer.Write((int)SabotageType);
        }

        public override void Deserialize(NetworkReader reader)
        {
            TargetPlayerGUID = reader.ReadString();
            SabotageType = (Boosts.BoostType)reader.ReadInt32();
        }
    }

    public class VibrateMessage : LevelMessage
    {
        public long[] Pattern;
        public Vibration.EVibrationDurations Duration;
    }

    public class VibrateMessageEvent : NetworkEvent<VibrateMessage>
    {
    }

    public class ReadyToPlayMessage : LevelMessage
    {
    }

    public class ReadyToPlayMessageEvent : NetworkEvent<ReadyToPlayMessage>
    {
    }

    public class SkipMessage : LevelMessage
    {
    }

    public class SkipMessageEvent : NetworkEvent<SkipMessage>
    {
    }

    public class GenericTimerCooldownCompleteEvent : NetworkEvent<GenericTimerCooldownCompleteMessage>
    {
    }

    public class SabotageCooldownCompleteEvent: NetworkEvent<SabotageCooldownCompleteMessage>
    {
    }

    public class SabotagePlayerChoiceMessageEvent : NetworkEvent<SabotagePlayerChoiceMessage>
    {
    }

    public class GyroCalibrationCompleteEvent : NetworkEvent<GyroCalibrationCompleteMessage>
    {
    }

    public class LevelNetworking : BaseGameObject, IBaseSceneContextInjector
    {
        /// <summary>
        /// Every registration and send is tagged with this id, which scopes messages to this level.
        /// </summary>
        protected byte LevelId { get; set; }

        #region IBaseSceneContextModule implementation

        public BaseSceneContext BaseSceneContext { get; set; }

        #endregion

        NetworkSender m_Sender = null;

        #region Unity Methods

        protected override void Awake()
        {
            // LevelId is read from BaseSceneContext right after Inject, so the context must be set
            // by the time Inject returns.
            this.Inject(gameObject);

            LevelId = BaseSceneContext.LevelId;

            base.Awake();

            // Sends and OnDestroy use this cached sender, while registration reads
            // NetworkSender.Instance directly.
            m_Sender = NetworkSender.Instance;

            RegisterMessages();
        }

        /// <summary>
        /// Clears every registration for this level id and then registers again, including anything
        /// a subclass adds in its override.
        /// </summary>
        public void ReregisterMessages()
        {
            NetworkSender.Instance.UnregisterLevel(LevelId);
            RegisterMessages();
        }

        /// <summary>
        /// Virtual, so a level subclass can register its own message and event pairs under the same
        /// LevelId.
        /// </summary>
        protected virtual void RegisterMessages() {
            NetworkSender.Instance.RegisterMessage<VibrateMessage, VibrateMessageEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<ReadyToPlayMessage, ReadyToPlayMessageEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<SkipMessage, SkipMessageEvent>(LevelId);

            // This is the only registration that passes false as the extra argument; the others
            // use its default.
            NetworkSender.Instance.RegisterMessage<SabotagePlayerChoiceMessage, SabotagePlayerChoiceMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<SabotageCooldownCompleteMessage, SabotageCooldownCompleteEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<GyroCalibrationCompleteMessage, GyroCalibrationCompleteEvent>(LevelId);
        }

        public void SendToClient(MessageBase message, string playerGuid, NetworkSender.Channel channel = NetworkSender.Channel.Reliable)
        {
            m_Sender.SendMessageToClient(LevelId, message, playerGuid, channel);
        }

        public void SendToAllClients(MessageBase message, NetworkSender.Channel channel = NetworkSender.Channel.Reliable)
        {
            m_Sender.SendMessageToAllClients(LevelId, message, channel);
        }

        public void SendToServer(MessageBase message, NetworkSender.Channel channel = NetworkSender.Channel.Reliable)
        {
            m_Sender.SendMessageToServer(LevelId, message, channel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes this level's registrations after the base cleanup, so no handlers stay
            // registered for a destroyed level.
            m_Sender.UnregisterLevel(LevelId);
        }

        #endregion Unity Methods
    }
}
