/*
 * Marks a section of the tutorial track: the first collider carrying a JogPlayer to enter raises a
 * tutorial enter event for the step set in the inspector, and the first to leave raises the
 * matching exit event, which JogTutorialManager turns into that step's coroutine.
 */
using Frantics.Jog;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogTutorialSectionTrigger : GalvoNor.BaseGameObject 
    {
        [SerializeField]
        private JogTutorialManager.ETutorialStep m_TutorialStep;

        /// <summary>
        /// Each flag is set once and never cleared, so each event fires at most once per trigger,
        /// however many players pass through.
        /// </summary>
        private bool m_TriggeredEnter;
        private bool m_TriggeredExit;

        protected override void Awake()
        {
            base.Awake();
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<JogPlayer>() != null)
            {
                if (!m_TriggeredEnter)
                {
                    m_TriggeredEnter = true;
                    KNEvents.Instance.Raise(
                        new Jog_TutorialTriggerEnter()
                        {
                            step = m_TutorialStep
                        });
                }
            }
        }

        void OnTriggerExit(Collider other)
        {		
            if (other.gameObject.GetComponent<JogPlayer>() != null)
            {
                if (!m_TriggeredExit)
                {
                    m_TriggeredExit = true;
                    KNEvents.Instance.Raise(
                        new Jog_TutorialTriggerExit()
                        {
                            step = m_TutorialStep
                        });
                }
            }
        }
    }
}
