/*
 * Shows the Prison panels on a player's device through a state machine. Awake registers six states
 * keyed by PrisonUIClientStates and hides all five panels. After that, each state's enter handler
 * shows one panel and its exit handler hides it again, so after a transition at most the current
 * state's panel is visible. The custom state's enter and exit handlers do nothing, so entering it
 * leaves every Prison panel hidden. No state gets an update callback, so everything happens on
 * transitions.
 */
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Prison
{
    public class PrisonClientUI : UIClientGameSpecific
    {
        private FSMState m_CustomState;
        private FSMState m_Won2CrownsState;
        private FSMState m_Won1CrownState;
        private FSMState m_WonNothingState;
        private FSMState m_TitleState;
        private FSMState m_FoxIntroState;

        #region Inspector Variables
        [SerializeField]
        GameObject m_TitlePanel = null;
        [SerializeField]
        GameObject m_WonNothingPanel = null;
        [SerializeField]
        GameObject m_Won1CrownPanel = null;
        [SerializeField]
        GameObject m_Won2CrownsPanel = null;
        [SerializeField]
        GameObject m_FoxIntroPanel = null;
        #endregion

        /// <summary>
        /// Panels start hidden here, so none shows until its state is entered. All five inspector
        /// fields must be assigned, or the SetActive calls below fail.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The null argument is the per-frame update callback, which none of these states uses.
            m_CustomState = CreateState(PrisonUIClientStates.CUSTOM_STATE, null, OnEnterCustomState, OnExitCustomState);
            m_Won1CrownState = CreateState(PrisonUIClientStates.WON_1CROWN, null, OnEnterWon1CrownState, OnExitWon1CrownState);
            m_Won2CrownsState = CreateState(PrisonUIClientStates.WON_2CROWNS, null, OnEnterWon2CrownsState, OnExitWon2CrownsState);
            m_WonNothingState = CreateState(PrisonUIClientStates.WON_NOTHING, null, OnEnterWonNothingState, OnExitWonNothingState);
            m_TitleState = CreateState(PrisonUIClientStates.TITLE, null, OnEnterTitleState, OnExitTitleState);
            m_FoxIntroState = CreateState(PrisonUIClientStates.FOX_INTRO, null, OnEnterFoxIntroState, OnExitFoxIntroState);

            m_WonNothingPanel.SetActive(false);
            m_Won1CrownPanel.SetActive(false);
            m_Won2CrownsPanel.SetActive(false);
            m_TitlePanel.SetActive(false);
            m_FoxIntroPanel.SetActive(false);
        }

        void OnEnterCustomState(FSMState fromState)
        {
        }

        void OnExitCustomState(FSMState toState)
        {
        }

        void OnEnterTitleState(FSMState from)
        {
            m_TitlePanel.SetActive(true);
        }

        void OnExitTitleState(FSMState to)
        {
            D.GameLog("TITLE EXIT STATE");
            m_TitlePanel.SetActive(false);
        }

        void OnEnterWon1CrownState(FSMState fromState)
        {
            m_Won1CrownPanel.SetActive(true);
        }

        void OnExitWon1CrownState(FSMState to)
        {
            m_Won1CrownPanel.SetActive(false);
        }

        void OnEnterWon2CrownsState(FSMState from)
        {
            m_Won2CrownsPanel.SetActive(true);
        }

        void OnExitWon2CrownsState(FSMState to)
        {
            m_Won2CrownsPanel.SetActive(false);
        }

        void OnEnterWonNothingState(FSMState from)
        {
            m_WonNothingPanel.SetActive(true);
        }

        void OnExitWonNothingState(FSMState to)
        {
            m_WonNothingPanel.SetActive(false);
        }

        void OnEnterFoxIntroState(FSMState from)
        {
            m_FoxIntroPanel.SetActive(true);
        }

        void OnExitFoxIntroState(FSMState to)
        {
            m_FoxIntroPanel.SetActive(false);
        }
    }
}
