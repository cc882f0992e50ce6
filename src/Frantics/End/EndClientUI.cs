/*
 * Client UI for the End scene that registers a custom FSM state in Awake whose enter and exit
 * handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using Frantics.UIClient;
using GalvoNor;

namespace Frantics.End
{
    public class EndClientUI : UIClientGameSpecific
    {
        private FSMState m_CustomState;
        
        protected override void Awake()
        {
            base.Awake();

            m_CustomState = CreateState(EndUIClientStates.CUSTOM_STATE, null, OnEnterCustomState, OnExitCustomState);
        }

        private void OnEnterCustomState(FSMState fromState)
        {
        }

        private void OnExitCustomState(FSMState toState)
        {
        }
    }
}
