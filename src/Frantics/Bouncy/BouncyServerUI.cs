/*
 * Bouncy's server UI type; adds nothing to UIServerGameSpecific.
 */
using Frantics.UIServer;

namespace Frantics.Bouncy {
    public class BouncyServerUI : UIServerGameSpecific {
    }
}
