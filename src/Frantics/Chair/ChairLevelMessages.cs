/*
 * Defines the network messages of the chair level and maps each message type to the event type
 * raised when it arrives. RegisterMessages binds every pair to this level's LevelId.
 * SendMinimapClickToServer wraps a minimap click position in a MinimapClickMessage and sends it to
 * the server on the reliable channel.
 */
using UnityEngine;
using UnityEngine.Networking;
using Frantics.Core;
namespace Frantics.Chair
{   
    public class ChairNotifyShootingMessage : LevelMessage {}
    public class ChairNotifyShootingMessageEvent : NetworkEvent<ChairNotifyShootingMessage> {}
    public class ChairStateUpdateMessageEvent : NetworkEvent<ChairClientState> {}

    public class ChairLauncherMessageEvent : NetworkEvent<LaunchMessage> { }
    
    public class MinimapClickMessageEvent : NetworkEvent<MinimapClickMessage> { }
    /// <summary>
    /// Carries only the click position. Serialize and Deserialize must write and read the same
    /// fields in the same order, or the receiver's data shifts.
    /// </summary>
    public class MinimapClickMessage : LevelMessage
    {
	    public Vector2 ClickPosition;

	    public override void Serialize( NetworkWriter writer )
	    {
			writer.Write( ClickPosition );
	    }

	    public override void Deserialize( NetworkReader reader )
	    {
		    ClickPosition = reader.ReadVector2();
	    }
    }

    public class ChairButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }
    public class ChairNetworking : LevelNetworking
	{
        protected override void RegisterMessages()
        {
            // The base registrations run first, and then the five chair-specific pairs are added,
            // each tied to LevelId.
            base.RegisterMessages();
			NetworkSender.Instance.RegisterMessage<ChairClientState, ChairStateUpdateMessageEvent>( LevelId, true );
            NetworkSender.Instance.RegisterMessage<ChairNotifyShootingMessage, ChairNotifyShootingMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<LaunchMessage, ChairLauncherMessageEvent>( LevelId, false );
            NetworkSender.Instance.RegisterMessage<MinimapClickMessage, MinimapClickMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, ChairButtonDownMessageEvent>(LevelId, false);

        }

        internal void SendMinimapClickToServer( Vector2 m_MinePosition )
        {
            SendToServer( new MinimapClickMessage { ClickPosition = m_MinePosition }, NetworkSender.Channel.Reliable );
        }
    }
}
