/*
 * Wraps a decoded message of type T together with the sender's GUID, either parsed from an
 * incoming NetworkMessage or set directly from a MessageBase that must be a T.
 */
using UnityEngine;
using GalvoNor;
using UnityEngine.Networking;

public class NetworkEvent<T> : KNBaseEvent, INetworkEvent where T : MessageBase, new()
{
    public string PlayerGuid;
    public T Message;

    public NetworkReader NetworkReader;

    public void ParseFromNetworkMessage(NetworkMessage message, UnityEngine.Networking.NetworkReader reader)
    {
        NetworkReader = reader;
        Message = message.ReadMessage<T>();
        // Rewinds the stored reader so later reads through NetworkReader start from the beginning.
        reader.SeekZero();
    }

    public void SetPlayerGuid(string playerGuid)
    {
        this.PlayerGuid = playerGuid;
    }

    public void SetMessage(MessageBase message)
    {
        this.Message = (T)message;
    }
}
