/*
 * Tracks one floor button of the bridge puzzle. It counts the players standing on it and reports
 * Triggered while at least one is there, switching its animator and its material colour between
 * normal and success. Result is called by JogStaticBridgeButtons once the bridge is decided; it
 * fixes the button in the success or fail colour and stops further enter and exit handling.
 */
using static D;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticBridgeButtonTrigger : BaseGameObject
    {
        [SerializeField]
        private Renderer m_ButtonVisual;
        [SerializeField]
        private int m_ButtonMaterialIndex;
        [SerializeField]
        private Animator m_ButtonAnimator;
        [SerializeField]
        private Color m_NormalColor = Color.yellow;
        [SerializeField]
        private Color m_SuccessColor = Color.green;
        [SerializeField]
        private Color m_FailColor = Color.red;

        /// <summary>
        /// True from the first player entry until the last player leaves; JogStaticBridgeButtons
        /// reads it through Triggered.
        /// </summary>
        private bool m_Triggered;

        private bool m_Deactivated;

        /// <summary>
        /// Number of players currently inside the trigger. Enter and exit calls must pair up for
        /// the button to clear.
        /// </summary>
        private int m_PlayerCount;

        public bool Triggered
        {
            get
            {
                return m_Triggered;
            }
        }

        protected override void Start()
        {
            base.Start();
            SetVisualColor(m_NormalColor);
        }

        /// <summary>
        /// Writes both the base colour and _EmissionColor of the single material at
        /// m_ButtonMaterialIndex, which must be within the renderer's material list. Without a
        /// renderer, nothing changes.
        /// </summary>
        private void SetVisualColor(Color color)
        {
            if (m_ButtonVisual)
            {
                m_ButtonVisual.materials[m_ButtonMaterialIndex].color = color;
                m_ButtonVisual.materials[m_ButtonMaterialIndex].SetColor("_EmissionColor",color);
            }
        }
        private void OnTriggerEnter(Collider other)
        {
            if (m_Deactivated)
            {
                return;
            }
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                GameLog.Invoke("Button " + gameObject.name + " was entered.", null);
                // A second player entering fires the "On" trigger and the step sound again, even
                // though the button is already on.
                m_PlayerCount++;
                m_Triggered = true;
                m_ButtonAnimator.SetTrigger("On");
                SetVisualColor(m_SuccessColor);
                AudioHelper.PlayAudio(AudioList.Sounds.JOG_SWITCH_STEP);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (m_Deactivated)
            {
                return;
            }
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                GameLog.Invoke("Button " + gameObject.name + " was exited.", null);
                m_PlayerCount--;
                if (m_PlayerCount > 0)
                {
                    return;
                }
                m_ButtonAnimator.SetTrigger("Off");
                // The button clears only once the last player standing on it has left.
                m_Triggered = false;
                SetVisualColor(m_NormalColor);
            }
        }

        public void Result(bool success)
        {
            // Once deactivated, players stepping off no longer reset the colour, so the result
            // colour stays.
            m_Deactivated = true;
            if (success)
            {
                SetVisualColor(m_SuccessColor);
            }
            else
            {
                SetVisualColor(m_FailColor);
            }
        }
    }
}
