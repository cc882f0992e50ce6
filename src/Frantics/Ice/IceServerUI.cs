/*
 * Runs the ice game's victory countdown on the server UI, taking its length from IceRules and its
 * localized text from the serialized keys, with separate values for solo and stack wins, and lets
 * callers stop it early.
 */
using System;
using UnityEngine;

using Frantics.UI;

namespace Frantics.Ice
{
    public class IceServerUI : Frantics.UIServer.UIServerGameSpecific {
        private CountdownUI m_WinCountdownUI;

        [SerializeField]
        private string m_StackVictoryText = "ICE_Victory_Stack";
        [SerializeField]
        private string m_SoloVictoryText = "ICE_Victory_Solo";

        public void StartWinCountdown(bool solo, Action onFinished) {
            // The countdown is fetched once and reused; a running one is stopped before
            // restarting, so a second call replaces the first rather than overlapping it.
            if (m_WinCountdownUI == null)
            {
                m_WinCountdownUI = GenericUI.GetCountdown();
            }
            else
            {
                m_WinCountdownUI.StopCountdown();
            }

            int duration = solo ? IceRules.Instance.SoloWinCountdown : IceRules.Instance.StackWinCountdown;
            string victoryText = solo ? m_SoloVictoryText : m_StackVictoryText;

            m_WinCountdownUI.ShowCountdownWithSeconds(duration, CountdownUI.CountdownStyle.CLOCK, victoryText.NapLocalized(), true, onFinished);
        }

        public void StopWinCountDown()
        {
            // Does nothing if no countdown was ever started.
            if (m_WinCountdownUI)
            {
                m_WinCountdownUI.StopCountdown();
            }
        }
    }

}
