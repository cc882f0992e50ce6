/*
 * Dims or undims a play button through its CanvasGroup alpha, and the alpha itself serves as the
 * enabled flag; the button starts dimmed in Awake.
 */
using Frantics.PlayerComponents;
using GalvoNor;
using LansaRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Frantics.Cust
{
    public class CustShortcutsController : BaseGameObject
    {
        [SerializeField]
        private CanvasGroup m_PlayButton;

        protected override void Awake()
        {
            base.Awake();

            PlayButtonEnabled = false;
        }

        public bool PlayButtonEnabled
        {
            // The alpha is read back as the state: 1 counts as enabled and 0.3 as disabled,
            // because the test is strictly greater than 0.3.
            get { return m_PlayButton.alpha > 0.3f; }
            set
            {
                m_PlayButton.alpha = value ? 1f : 0.3f;
            }
        }
    }
}
