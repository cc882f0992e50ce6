using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Hot
{
    /// <summary>
    /// A row of light bulbs over a gate: they can chase (every other bulb lit, swapping at each
    /// interval) while the gate is open, or flash a finishing player's colour a few times before
    /// going back to what they showed.
    /// </summary>
    public class HotLightBulbController : BaseGameObject
    {
        [SerializeField]
        private List<Renderer> m_Bulbs;

        [SerializeField]
        private Color m_OnColor = Color.white;

        [SerializeField]
        private Color m_OffColor = Color.black;

        [SerializeField]
        private float m_FlashInterval = 0.25f;

        [SerializeField]
        private int m_PlayerColorFlashCount = 4;

        private bool m_IsFlashing;
        private Coroutine m_FlashRoutine;

        public void ShowFlashing(bool flashing)
        {
            m_IsFlashing = flashing;
            Play(flashing ? Flash(m_OnColor, -1) : null);
        }

        public void FlashPlayerColor(Color color)
        {
            Play(FlashThenResume(color));
        }

        private void Play(IEnumerator routine)
        {
            if (m_FlashRoutine != null)
            {
                StopCoroutine(m_FlashRoutine);
                m_FlashRoutine = null;
            }
            SetBulbs(m_OffColor, m_OffColor);
            if (routine != null)
            {
                m_FlashRoutine = StartCoroutine(routine);
            }
        }

        private IEnumerator FlashThenResume(Color color)
        {
            yield return Flash(color, m_PlayerColorFlashCount);
            SetBulbs(m_OffColor, m_OffColor);
            if (m_IsFlashing)
            {
                yield return Flash(m_OnColor, -1);
            }
        }

        /// <summary>
        /// Swaps the lit half of the bulbs count times (forever with a negative count).
        /// </summary>
        private IEnumerator Flash(Color color, int count)
        {
            for (int i = 0; count < 0 || i < count; i++)
            {
                bool evenLit = i % 2 == 0;
                SetBulbs(evenLit ? color : m_OffColor, evenLit ? m_OffColor : color);
                yield return new WaitForSeconds(m_FlashInterval);
            }
        }

        private void SetBulbs(Color even, Color odd)
        {
            for (int i = 0; i < m_Bulbs.Count; i++)
            {
                MaterialPropertyChanger.Instance.SetColor(m_Bulbs[i], "_Color", i % 2 == 0 ? even : odd);
            }
        }
    }
}
