/*
 * Network event type for a ButtonDownMessage in the Prison level, paired with it in
 * PrisonNetworking.
 */
namespace Frantics.Prison
{
    public class PrisonButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
    { }
}
