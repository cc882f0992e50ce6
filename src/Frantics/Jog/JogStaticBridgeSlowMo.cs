/*
 * Runs the bridge slow motion. The first collider to enter this zone arms it, and from then on
 * every change on its JogStaticBridgeSlowMoTrigger pads re-checks whether slow motion should run.
 * While any pad is free, slow motion starts with the JogRules bridge settings; once every pad is
 * held, it stops. StopSlowMo is called when a player leaves the JogStaticBridgeButtons zone; it
 * stops the slow motion and freezes the state, so later pad changes do nothing.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticBridgeSlowMo : BaseGameObject, IJogSceneContextInjector
    {
        /// <summary>
        /// Set by the first entry of any collider; the pads' reports are ignored until then.
        /// </summary>
        private bool m_Triggered;
        private bool m_BridgePassed;

        [SerializeField]
        private List<JogStaticBridgeSlowMoTrigger> m_Buttons = new List<JogStaticBridgeSlowMoTrigger>();

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void StopSlowMo()
        {
            m_BridgePassed = true;
            JogSceneContext.StopSlowMo(1000);
        }

        /// <summary>
        /// Both pad callbacks re-run the same full check rather than keeping a count.
        /// </summary>
        public void IncrementTriggerCount()
        {
            if (m_Triggered)
            {
                UpdateSlowMo();
            }
        }

        public void DecrementTriggerCount()
        {
            if (m_Triggered)
            {
                UpdateSlowMo();
            }
        }

        private void UpdateSlowMo()
        {
            if (m_BridgePassed)
            {
                return;
            }

            var i = 0;
            for (int j = 0; j < m_Buttons.Count; j++)
            {
                if (m_Buttons[j].Triggered)
                {
                    i++;
                }
            }

            // An empty pad list counts as all held, so slow motion is stopped.
            if (i == m_Buttons.Count)
            {
                JogSceneContext.StopSlowMo(1000);
            }
            else
            {
                JogSceneContext.StartSlowMo(JogRules.Instance.BridgeSlowMoTimeScale, JogRules.Instance.BridgeSlowMoDuration, 1000);
            }
        }

        /// <summary>
        /// There is no player check here, so any collider entering arms the zone.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (m_Triggered)
            {
                return;
            }
            m_Triggered = true;
            UpdateSlowMo();
        }
    }
}
