/*
 * A base trap whose active state is set either directly or from buttons. Each pressed button id is
 * recorded once, and the trap is active while the number of distinct pressed ids is at least
 * m_ButtonsToActivate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyTrap : MonoBehaviour
    {
        [SerializeField]
        protected bool m_IsActive;
        [SerializeField]
        private float m_ButtonsToActivate = 1;

        private List<int> m_ActivatedByButtonIds = new List<int>();
        public bool IsActive { get { return m_IsActive; } }

        public virtual bool SetButtonPressed(bool buttonPressed, int buttonId)
        {
            if (buttonPressed)
            {
                // A repeated press with the same id is ignored, so one button cannot count twice
                // toward the threshold.
                if (!m_ActivatedByButtonIds.Contains(buttonId))
                {
                    m_ActivatedByButtonIds.Add(buttonId);
                }

            }
            else if (m_ActivatedByButtonIds.Contains(buttonId))
            {
                m_ActivatedByButtonIds.Remove(buttonId);
            }

            // Example with a threshold of 2: one pressed id gives false, a second distinct id
            // gives true, and releasing either one drops back to false. The result always goes
            // through the virtual SetActive so subclasses react.
            bool setActive = (m_ActivatedByButtonIds.Count >= m_ButtonsToActivate);
            SetActive(setActive);

            return setActive;
        }

        public virtual void SetActive(bool active)
        {
            m_IsActive = active;
        }
    }
}
