/*
 * Level network message carrying a normalised swipe vector and a launch flag; Deserialize reads
 * the fields in the order Serialize writes them, vector first.
 */
using UnityEngine.Networking;
using UnityEngine;

namespace Frantics 
{
	public class LaunchMessage : LevelMessage 
	{
	    public Vector2 NormalisedSwipe;
	    public bool Launch;
		
		public LaunchMessage()
		{
			NormalisedSwipe = Vector2.zero;
		}

		public override void Serialize(NetworkWriter writer)
		{
			writer.Write(NormalisedSwipe);
			writer.Write(Launch);
		}
		
		public override void Deserialize(NetworkReader reader)
		{ 
			NormalisedSwipe = reader.ReadVector2();
			Launch			= reader.ReadBoolean();
		}
	}
}
