/*
 * Server UI for Jog. It registers a CUSTOM state (value 2) with the empty OnEnterCustomToGame
 * handler and null for the other two callbacks.
 */
using Frantics.UIServer;
using GalvoNor;

namespace Frantics.Jog
{
    public class JogServerUI : UIServerGameSpecific
    {
        public enum EServerUIState {
            CUSTOM = 2
        }

        private FSMState m_CustomState;

        protected override void Awake()
        {
            base.Awake();

            m_CustomState = CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame, null);
        }

        private void OnEnterCustomToGame(FSMState fromState)
        {

        }
    }
}
