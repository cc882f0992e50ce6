// Stand-in for the engine's MessageBase (UnityEngine.Networking): a message without its own Serialize/Deserialize writes and reads its public
// instance fields in declaration order, base class fields first (the engine generates that code at build time).
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader)
        {
            MessageFieldSerializer.ReadFields(reader, this);
        }

        public virtual void Serialize(NetworkWriter writer)
        {
            MessageFieldSerializer.WriteFields(writer, this);
        }
    }
}
