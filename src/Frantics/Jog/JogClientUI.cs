/*
 * Jog's game-specific client UI type, with no members beyond its base.
 */
using Frantics.UIClient;

namespace Frantics.Jog
{
    public class JogClientUI : UIClientGameSpecific
    {
    }
}
