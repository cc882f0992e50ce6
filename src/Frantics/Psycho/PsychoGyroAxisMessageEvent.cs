namespace Frantics.Psycho
{
	/// <summary>
	/// Message event carrying phone gyro axis data for the Psycho level.
	/// </summary>
	public class PsychoGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
	{
	}
}
