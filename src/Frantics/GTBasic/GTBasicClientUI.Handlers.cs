/*
 * Adds two private handlers with empty bodies, each taking one FSMState argument.
 */
using GalvoNor;

namespace Frantics.GTBasic
{
    public partial class GTBasicClientUI
    {
        private void OnEnterCustomState(FSMState fromState)
        {
        }

        private void OnExitCustomState(FSMState toState)
        {
        }
    }
}
