/*
 * Network message carrying one button id, written as a packed unsigned integer and narrowed back
 * to a byte when read.
 */
using UnityEngine.Networking;

namespace Frantics
{
	public class GyroCalibrationCompleteMessage : MessageBase 
	{
		public byte ButtonId;
		
		public GyroCalibrationCompleteMessage() {}
	
		public override void Serialize(NetworkWriter writer)
		{
			writer.WritePackedUInt32(ButtonId);
		}
	
		public override void Deserialize(NetworkReader reader)
		{ 
			ButtonId		= (byte) reader.ReadPackedUInt32();
		}
	}
}
