/*
 * Network event contract built on Unity's legacy UNet message types.
 */
using UnityEngine.Networking;

public interface INetworkEvent
{
    void ParseFromNetworkMessage(NetworkMessage message, NetworkReader reader);

    void SetPlayerGuid(string playerGuid);
    void SetMessage(MessageBase message);
}
