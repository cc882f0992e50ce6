/*
 * Shows a message in an animated bar and hides it after a delay. A new message cancels any pending
 * hide, so the bar stays up for the full duration of the latest message.
 */
using UnityEngine;
using TMPro;

namespace Frantics.UI
{

    public class ClientMessageBarUI : MonoBehaviour
    {
        [SerializeField]
        Animator m_MessageBarAnimator;
        [SerializeField]
        TMP_Text m_MessageText;

        /// <summary>
        /// Handle of the pending hide, kept so a later ShowMessage can stop it.
        /// </summary>
        Coroutine m_DelatedCloseRoutine;

        const float DEFAULT_DURATION = 1.5f;

        public void ShowMessage(string message, float duration = DEFAULT_DURATION)
        {
            m_MessageText.SetNapText(message);
            m_MessageBarAnimator.SetBool("ShowMessageBar", true);

            if (m_DelatedCloseRoutine != null)
            {
                StopCoroutine(m_DelatedCloseRoutine);
            }
            m_DelatedCloseRoutine = this.StartDelayedAction(() => {
                // play hide animation
                m_MessageBarAnimator.SetBool("ShowMessageBar", false);
            }, duration);
        }
    }
}
