/*
 * Network event type for a ButtonUpMessage in the Prison level, paired with it in
 * PrisonNetworking.
 */
namespace Frantics.Prison
{
    public class PrisonButtonUpMessageEvent : NetworkEvent<ButtonUpMessage>
    { }
}
