/*
 * Network event type for a GyroAxisMessage in the Prison level, paired with it in
 * PrisonNetworking.
 */
namespace Frantics.Prison
{
    public class PrisonGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    { }
}
