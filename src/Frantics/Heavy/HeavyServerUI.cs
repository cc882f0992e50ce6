/*
 * Extends the game-specific server UI state machine with one extra custom state, created in Awake
 * after the base setup; the enter callback registered for it has an empty body.
 */
using UnityEngine;
using GalvoNor;
using Frantics.UIServer;

namespace Frantics.Heavy
{
    public class HeavyServerUI : UIServerGameSpecific
    {
        public enum EServerUIState
        {
            CUSTOM = 2,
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
