/*
 * Slides a round label from y 650 down to the centre, holds it, and then moves it on to y -650,
 * using one DOTween sequence that lasts 0.5 + 0.5 + 0.5 = 1.5 s. Each call restarts from the top
 * with new text and background color.
 */
using DG.Tweening;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Frantics.UIServer
{
	public class UIServerRoundCount : GalvoNor.BaseGameObject
	{

		[SerializeField]
		private TMP_Text m_RoundCountText;

		[SerializeField]
		private Image m_RoundCountBackground;

		private RectTransform m_RectTransform;

		private const float TopPosY = 650f;
		private const float CenterPosY = 0f;
		private const float BottomPosY = -650f;

		private const float AnimationDuration = 0.5f;
		private const float StayOnScreenTime = 0.5f;

		private Sequence m_CurrentSequence;


		protected override void Awake()
		{
			base.Awake();
			m_RectTransform = GetComponent<RectTransform>();
			// Holds the label at the top position until the first ShowRoundCount.
			m_RectTransform.anchoredPosition = new Vector3(0, TopPosY, 0);
		}


		public void ShowRoundCount(string roundCountText, Color bgColor)
		{
			m_RoundCountText.SetNapText(LansaRex.StringHTMLExtensions.HTMLCapitalized(roundCountText));
			m_RectTransform.anchoredPosition = new Vector3(0, TopPosY, 0);
			m_RoundCountBackground.color = bgColor;
			// Kills a sequence still running, so a second call does not leave two tweens driving
			// the same anchored position.
			if (m_CurrentSequence != null && m_CurrentSequence.IsActive())
			{
				m_CurrentSequence.Kill();

			}

			m_CurrentSequence = DOTween.Sequence()
								.Append(m_RectTransform.DOAnchorPosY(CenterPosY, AnimationDuration).SetEase(Ease.InOutBack))
								.AppendInterval(StayOnScreenTime)
								.Append(m_RectTransform.DOAnchorPosY(BottomPosY, AnimationDuration).SetEase(Ease.InOutBack));
		}
	}

}
