/*
 * Runs a cooldown dial for sabotage. The timer adds scaled frame time while no client pause is in
 * effect, and the dial shows the timer's fraction of the cooldown. One SabotageTimerComplete event
 * is raised per enable, slightly before the full cooldown. OnEnable resets the timer, the dial and
 * the sent flag.
 */
using UnityEngine;
using Frantics.Core;
using GalvoNor;
using Frantics.UIClient;

namespace Frantics.UI
{
    public class SabotageTimerPanelUI : BaseGameObject
    {
        #region member variables
        [SerializeField]
        private float m_SabotageCooldown = 5;
        [SerializeField]
        private DialTimer m_SabotageDialTimer;

        float m_SabotageTimer = 0;
        bool m_CooldownCompleteMessageSent = false;
        bool m_IsPaused = false;

        /// <summary>
        /// With the default 5 s cooldown the event fires at 4.8 s, when the dial reads 0.96.
        /// </summary>
        float m_NetworkLatencyPreDelayS = .2f;

        public float SabotageCooldown
        {
            get { return m_SabotageCooldown; }
            set { m_SabotageCooldown = value; }
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();
            m_SabotageTimer = 0;
            m_SabotageDialTimer.gameObject.SetActive(true);
            KNEvents.Instance.AddListener<UIClientGeneric.ClientPauseEvent>(SetPaused);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_SabotageTimer = 0;
            m_SabotageDialTimer.SetNormalizedValue(0);
            m_CooldownCompleteMessageSent = false;
        }

        private void SetPaused(UIClientGeneric.ClientPauseEvent e)
        {
            m_IsPaused = e.Paused;
        }

        void Update()
        {
            if (!m_IsPaused)
            {
                m_SabotageTimer += Time.deltaTime;
            }
            // The dial is refreshed even while paused, so a cooldown changed during a pause shows
            // at once.
            m_SabotageDialTimer.SetNormalizedValue(Mathf.Clamp01(m_SabotageTimer / m_SabotageCooldown));

            if (!m_CooldownCompleteMessageSent && m_SabotageTimer >= (m_SabotageCooldown - m_NetworkLatencyPreDelayS))
            {
                KNEvents.Instance.Raise(new SabotageTimerComplete());
                // The flag stops repeat events until OnEnable clears it.
                m_CooldownCompleteMessageSent = true;
            }
        }

        public class SabotageTimerComplete : KNBaseEvent
        {
        }
    }
}
