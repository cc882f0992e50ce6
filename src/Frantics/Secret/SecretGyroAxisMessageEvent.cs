/*
 * Wraps the gyro axis message as the Secret level's network event.
 */
namespace Frantics.Secret
{
    /// <summary>
    /// Registered to go from server to client, and not delivered while paused.
    /// </summary>
    public class SecretGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    { }
}
