/*
 * End-scene server UI that adds nothing to UIServerGameSpecific.
 */
using LansaRex;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using Frantics.Core;

namespace Frantics.End
{ 
    public class EndServerUI : UIServerGameSpecific
    {
        public EndServerUI()
        {
        }
        
    }
}
