/*
 * Decides whether the bridge puzzle succeeds, using a zone at the bridge. A player entering or
 * staying in the zone succeeds the bridge once every JogStaticBridgeButtonTrigger in m_Buttons
 * reports Triggered. A player leaving stops the slow motion and, if the bridge has not yet
 * succeeded, checks once more and otherwise fails it. Success opens the doors through the parent
 * JogStaticBridge and sets all buttons to the success colour; failure sets them to the fail
 * colour. In both cases the buttons stop reacting.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticBridgeButtons : BaseGameObject, IJogSceneContextInjector
    {
        /// <summary>
        /// Set once the bridge has succeeded, so success fires only once and the later checks in
        /// enter, stay and exit are skipped.
        /// </summary>
        private bool m_Triggered;
        /// <summary>
        /// Limits the enter check to the first player entry; any later success comes from
        /// OnTriggerStay or OnTriggerExit.
        /// </summary>
        private bool m_Enterred;
        private bool m_Exited;

        [SerializeField]
        private JogStaticBridgeSlowMo m_SlowMo;

        [SerializeField]
        private List<Animation> m_ButtonPressAnimations = new List<Animation>();

        [SerializeField]
        private List<JogStaticBridgeButtonTrigger> m_Buttons = new List<JogStaticBridgeButtonTrigger>();

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        /// <summary>
        /// Replaces the serialized slow-motion reference that OnTriggerExit stops.
        /// </summary>
        public void SetSlowMo(JogStaticBridgeSlowMo slowMo)
        {
            m_SlowMo = slowMo;
        }

        /// <summary>
        /// Requires a JogStaticBridge on this GameObject or an ancestor. The doors open before the
        /// buttons are set to their success state.
        /// </summary>
        public void BridgeSucceeded()
        {
            // broadcast bridge triggered
            base.GetComponentInParent<JogStaticBridge>().Success();

            // update button visuals to success states
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                m_Buttons[i].Result(true);
            }
        }

        public void BridgeFailed()
        {
            // update button visuals to fail states
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                m_Buttons[i].Result(false);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_Enterred || m_Triggered || other.gameObject.GetComponent<JogPlayer>() == null)
            {
                return;
            }

            // This should prevent over thinking of slow mo count and edge cases -> failing the bridge while still standing over/near buttons
            m_Enterred = true;

            var i = 0;
            // Counts pressed buttons. With an empty button list the count 0 equals the size 0, so
            // the first player entry succeeds at once.
            for (int j = 0; j < m_Buttons.Count; j++)
            {
                if (m_Buttons[j].Triggered)
                {
                    i++;
                }
            }

            if (i == m_Buttons.Count)
            {
                BridgeSucceeded();
                m_Triggered = true;
            }
        }

        /// <summary>
        /// Re-checks on every physics step while a player is inside, so pressing the last button
        /// after entering the zone still succeeds the bridge.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (m_Triggered || other.gameObject.GetComponent<JogPlayer>() == null)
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

            if (i == m_Buttons.Count)
            {
                BridgeSucceeded();
                m_Triggered = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (m_Exited || other.gameObject.GetComponent<JogPlayer>() == null)
            {
                return;
            }
            // This should prevent over thinking of slow mo count and edge cases -> failing the bridge while still standing over/near buttons
            m_Exited = false;

            // This will stop slow mo
            if (m_SlowMo != null)
            {
                // Slow motion is stopped on every player exit that passes the guard, including
                // exits after success.
                m_SlowMo.StopSlowMo();
            }

            // Before success, an exit either succeeds the bridge if all buttons are held at that
            // moment or fails it. With three buttons and two held, BridgeFailed runs.
            if (!m_Triggered)
            {
                var i = 0;
                for (int j = 0; j < m_Buttons.Count; j++)
                {
                    if (m_Buttons[j].Triggered)
                    {
                        i++;
                    }
                }

                if (i == m_Buttons.Count)
                {
                    BridgeSucceeded();
                    m_Triggered = true;
                }
                else
                {
                    BridgeFailed();
                }
            }
        }
    }
}
