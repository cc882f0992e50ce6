namespace Frantics.Final
{
    /// <summary>
    /// Message event carrying phone gyro axis data for the final level.
    /// </summary>
    public class FinalGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    {
    }
}
