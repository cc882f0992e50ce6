/*
 * Runs the analysis screen of the customisation flow. Enabling the screen starts a coroutine that
 * plays a Wobble animation on each animal silhouette in turn, speeding up every time. It waits on
 * the AnimationCallback end event, through AnimComplete clearing m_Animating, before it switches
 * sprite. After the set number of full passes, it hides the animator and moves the ScreenManager
 * to the next screen.
 */
using System.Collections;
using System.Collections.Generic;
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
    public class CustAnalyzeScreen : MonoBehaviour, ICustClientScreen
    {
        #region Properties

        [SerializeField]
        private bool m_IsNavigatable;

        [SerializeField]
        private List<Sprite> m_AnimalSilhoutteSprites;

        [SerializeField]
        private Image m_AnimalSilhouetteImg;

        [SerializeField]
        private Animator m_AnimalAnimator;

        /// <summary>
        /// Counts full passes through every sprite, not single animations.
        /// </summary>
        [SerializeField]
        private int m_AmountAnimalLoops = 5;

        /// <summary>
        /// Added after each sprite rather than each pass. Example: 3 sprites and 5 loops give 15
        /// animations, the last one at 1 + 14 × 0.1 = 2.4.
        /// </summary>
        [SerializeField]
        private float m_SpeedUpPerLoop = 0.1f;
        private float m_CurrentSpeed = 1f;

        private bool m_Animating;

        [SerializeField]
        private bool m_ShowAvatarWidget;

        [SerializeField]
        private RectTransform m_WidgetPosition;

        public int ScreenIdx { get; set; }
        public CustScreenManager ScreenManager { get; set; }

        public bool IsNavigatable { get { return m_IsNavigatable; } }
        public bool ShowAvatarWidget { get { return m_ShowAvatarWidget; } }
        public RectTransform WidgetPosition { get { return m_WidgetPosition; } }
        
#endregion

public void EnableScreen(bool enable)
    {
        this.gameObject.SetActive(enable);

        if( enable )
        {
            ScreenManager.AvatarWidget.UpdateRingAvatar(-1);
            StartCoroutine(PlayAnalyzeAnimation());
        }
    }

    private void AnimComplete()
    {
        /// Called after animation playback
        m_Animating = false;
    }

    private IEnumerator PlayAnalyzeAnimation()
    {
		m_AnimalAnimator.gameObject.SetActive(true);
		// Clearing the listeners first keeps repeated enables from stacking AnimComplete on the
		// event.
		m_AnimalAnimator.GetComponent<AnimationCallback>().OnEndOfAnimationEvent.RemoveAllListeners();
		m_AnimalAnimator.GetComponent<AnimationCallback>().OnEndOfAnimationEvent.AddListener(AnimComplete);
		m_CurrentSpeed = 1f;
		int currAnimalIdx = 0;
		int loopIdx = 0;
        
		while ( loopIdx < m_AmountAnimalLoops )
        {
			// Toggling the Animator off and on resets it, so Play restarts Wobble from the
			// beginning for the new sprite.
			m_AnimalAnimator.enabled = false;
			m_AnimalAnimator.StopPlayback();
			m_AnimalSilhouetteImg.SetImageToSpriteFromAtlas(m_AnimalSilhoutteSprites[currAnimalIdx]);
			m_AnimalAnimator.enabled = true;
			m_AnimalAnimator.SetFloat("Speed",m_CurrentSpeed);
			m_AnimalAnimator.Play("Wobble");
            m_Animating = true;
			// Polls once per frame. If the end-of-animation event never fires, this loop never
			// exits.
			while( m_Animating )
			{
				yield return null;
			}

			// The index wraps to 0 after the last sprite, and only that wrap counts as a finished
			// loop.
			currAnimalIdx = (currAnimalIdx + 1) % m_AnimalSilhoutteSprites.Count;
			if ( currAnimalIdx == 0 )
			{
				loopIdx++;
			}
			m_CurrentSpeed += m_SpeedUpPerLoop;
        }
		m_AnimalAnimator.gameObject.SetActive(false);

        ScreenManager.GoToNextScreen();
    }
}
}
