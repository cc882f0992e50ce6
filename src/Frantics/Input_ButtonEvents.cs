using GalvoNor;

namespace Frantics
{
    using UnityEngine.Networking;
    
    /// <summary>
    /// The id is sent as a packed uint, so small ids take a single byte.
    /// </summary>
    public class ButtonDownMessage : MessageBase
    {
        public byte ButtonId;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)ButtonId);
        }
        
        //De-serialize the data on to the params
        public override void Deserialize(NetworkReader reader)
        {
            // The cast to byte keeps only the low 8 bits of the value read.
            ButtonId = (byte)reader.ReadPackedUInt32();
        }
    }
    
    public class ButtonUpMessage : MessageBase
    {
        public byte ButtonId;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)ButtonId);
        }

        //De-serialize the data on to the params
        public override void Deserialize(NetworkReader reader)
        {
            ButtonId = (byte)reader.ReadPackedUInt32();
        }
    }

    /// <summary>
    /// Raised locally when a player presses a button.
    /// </summary>
    public class Input_ButtonDownEvent : KNBaseEvent
    {
        public int PlayerId; // En fonction de si on port le code sur le secondScreen ou non. Peut etre que la on utilise pas un int.
        public byte ButtonId; // Utilisation d'un byte car on index le button puisque peut etre differents par controller.
    }
}
