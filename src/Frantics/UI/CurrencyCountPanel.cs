/*
 * Shows a currency total. When currency is gained while visible, it counts up one unit at a time,
 * with an animation trigger and a sound at each step.
 */
using GalvoNor;
using GalvoNor.Audio;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Frantics.UI
{
    public class CurrencyCountPanel : BaseGameObject
    {
        [SerializeField]
        private TMP_Text m_CurrencyCountText;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private string m_AnimationTriggerOnCurrencyGained;
        private int m_CurrentCurrencyAmount;
        private Coroutine m_AnimateCurrencyCoroutine;

        [SerializeField]
        private AudioList.Sounds m_SoundOnCurrencyGained = AudioList.Sounds.GEN_CLIENT_COINCOLLECTED;
        
        public void SetCurrencyCount(int currencyCount, int currencyGained)
        {
            // A new call cancels any count-up still running, so the next one starts from the
            // stored total.
            if (m_AnimateCurrencyCoroutine != null)
            {
                StopCoroutine(m_AnimateCurrencyCoroutine);
                m_AnimateCurrencyCoroutine = null;
            }
            if (currencyGained > 0 && cachedGameObject.activeInHierarchy)
            {
                m_AnimateCurrencyCoroutine = StartCoroutine(AnimateCurrencyGained(currencyGained));
            }
            else
            {
                m_CurrencyCountText.SetNapText(string.Empty + currencyCount.ToString());
            }
            // Set after StartCoroutine, whose body runs up to its first yield at once and has
            // already read the old total: going from 5 with 3 gained shows 6, 7 and 8, 0.2 s
            // apart.
            m_CurrentCurrencyAmount = currencyCount;
        }

        private IEnumerator AnimateCurrencyGained(int count)
        {
            int currencyAmount = m_CurrentCurrencyAmount;
            for (int i = 0; i < count; i++)
            {
                if(m_Animator != null)
                {
                    m_Animator.SetTrigger(m_AnimationTriggerOnCurrencyGained);
                }

                if (m_SoundOnCurrencyGained != AudioList.Sounds.NONE)
                {
                    AudioHelper.PlayAudio(m_SoundOnCurrencyGained);
                }

                currencyAmount++;
                m_CurrencyCountText.SetNapText(string.Empty + currencyAmount.ToString());
                yield return new WaitForSeconds(0.2f);
            }
        }
    }
}
