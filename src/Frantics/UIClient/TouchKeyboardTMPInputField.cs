/*
 * Extends TMP_InputField to raise OnDoneEvent in each frame where its on-screen keyboard reports
 * done and not cancelled. It can therefore fire on several frames in a row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Frantics.UIClient
{
    public class TouchKeyboardTMPInputField : TMP_InputField
    {
        public UnityEvent OnDoneEvent = new UnityEvent();

        private void Update()
        {
            if (m_Keyboard != null)
            {
                if (m_Keyboard.done && !m_Keyboard.wasCanceled)
                {
                    OnDoneEvent.Invoke();
                }
            }
        }
    }
}
