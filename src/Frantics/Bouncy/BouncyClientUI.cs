/*
 * Bouncy-specific client UI with no behavior beyond its base class.
 */
using Frantics.UIClient;

namespace Frantics.Bouncy
{
    public class BouncyClientUI : UIClientGameSpecific
    {
    }
}
