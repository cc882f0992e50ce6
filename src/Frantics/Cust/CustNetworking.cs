using Frantics.Core;
using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Message hub of the lobby: the client state goes from the TV to the phones, the
    /// customisation steps and the everybody-ready confirmation go from the phones to the TV.
    /// </summary>
    public class CustNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // ----SERVER->CLIENT MESSAGES------

            // RELIABLE
            NetworkSender.Instance.RegisterMessage<CustClientState, CustStateUpdateMessageEvent>(LevelId);

            // ----CLIENT->SERVER MESSAGES------

            // Each step has its own message type, because a level keys its messages by type; the
            // events carry the sender's guid.
            NetworkSender.Instance.RegisterMessage<PhotoTakenMessage, PhotoTakenEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<AvatarDataMessage, AvatarDataEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<AvatarSelectedMessage, AvatarSelectedEvent>(LevelId);
            // Shakes are dropped while the TV is paused, like other live input.
            NetworkSender.Instance.RegisterMessage<CustomizeAvatarMessage, CustomizeAvatarEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<EverybodyReadyMessage, EverybodyReadyEvent>(LevelId);
        }

        #region Client senders

        public void SendPhotoTaken()
        {
            SendToServer(new PhotoTakenMessage(), NetworkSender.Channel.Reliable);
        }

        /// <summary>
        /// The photo travels as JPG bytes; the TV rebuilds the texture from them.
        /// </summary>
        public void SendAvatarData(Texture2D photo, string name)
        {
            SendToServer(new AvatarDataMessage { PhotoData = photo.EncodeToJPG(), Name = name }, NetworkSender.Channel.Reliable);
        }

        public void SelectedAvatar(byte id)
        {
            SendToServer(new AvatarSelectedMessage { AvatarId = id }, NetworkSender.Channel.Reliable);
        }

        public void CustomizeAvatar()
        {
            SendToServer(new CustomizeAvatarMessage(), NetworkSender.Channel.Reliable);
        }

        public void SendEverybodyReady()
        {
            SendToServer(new EverybodyReadyMessage(), NetworkSender.Channel.Reliable);
        }

        #endregion
    }
}
