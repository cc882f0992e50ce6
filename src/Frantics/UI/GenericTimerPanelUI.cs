using static Frantics.UIClient.UIClientGeneric;
using GalvoNor;
using TMPro;
using UnityEngine;

namespace Frantics.UI
{
    public class GenericTimerPanelUI : BaseGameObject
    {
        public class TimerComplete : KNBaseEvent { }

        [SerializeField]
        private DialTimer m_SabotageDialTimer;
        [SerializeField]
        private float m_TimerCooldown = 5;
        private float m_Timer;
        private bool m_CooldownCompleteMessageSent;
        private float m_NetworkLatencyPreDelayS = 0.2f;
        private bool m_IsPaused;

        public float TimerCooldown
        {
            get { return m_TimerCooldown; }
            set { m_TimerCooldown = value; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_Timer = 0f;

            m_SabotageDialTimer.gameObject.SetActive(true);

            KNEvents.Instance.AddListener<ClientPauseEvent>(SetPaused);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Each enable restarts the cooldown from zero and allows one new completion event.
            m_Timer = 0f;
            m_SabotageDialTimer.SetNormalizedValue(0f);
            m_CooldownCompleteMessageSent = false;
        }

        private void SetPaused(ClientPauseEvent e)
        {
            m_IsPaused = e.Paused;
        }

        private void Update()
        {
            if (!m_IsPaused)
            {
                m_Timer += Time.deltaTime;
            }

            // A cooldown of zero makes this division yield infinity or NaN before the clamp.
            m_SabotageDialTimer.SetNormalizedValue(Mathf.Clamp01(m_Timer / m_TimerCooldown));

            // NOTE: Adding this pre-delay because the network delay means that the user may press just slightly too early. We want most leniency when it comes to working out if the player is too early or not! 
            if (!m_CooldownCompleteMessageSent && m_Timer >= m_TimerCooldown - m_NetworkLatencyPreDelayS)
            {
                KNEvents.Instance.Raise(new TimerComplete());

                // The flag makes the event fire only once per enable.
                m_CooldownCompleteMessageSent = true;
            }
        }
    }
}
