/*
 * Hides the announcer only when no player gained positive points, then tweens every avatar widget
 * to a fixed X slot read from the rules at the rules' Y, hiding the animal, showing the name and
 * pausing UI updates. Widgets start one after another, 0.1 s apart. The coroutine resumes once the
 * last widget's sequence completes, then reapplies the widget scale.
 */
using System.Collections;
using UnityEngine;
using Frantics.Core;
using DG.Tweening;
using GalvoNor;

namespace Frantics.UIServer
{
	public partial class UIRoundScoreScreen : BaseGameObject, ISceneContextInjector
	{
		/// Prepares for the score screen by moving the avatar items into the same starting positions
		public IEnumerator PrepareForScoreScreen()
		{
			// Log time
			D.CoreLog("PrepareForScoreScreen - time: " + Time.time);

			// Set before the first yield so that OnDisable hides the announcer if the object is
			// disabled while this coroutine is still running.
			m_IsHiding = true;
			yield return StartCoroutine(HideAnnouncerIfShown());

			RectTransform panelRt = m_Panel.transform as RectTransform;
			var panelWidth = panelRt.rect.width; // panel width
			var panelHeight = panelRt.rect.height; // panel height

			float avatarWidgetMovetime = 0.3f;
			float avatarWidgetDelayBetween = 0.0f;
			float avatarWidgetDelayBetweenWithinCategory = 0.1f;
			float avatarSparkle1Delay = 0.3f;
			float widgetScale = 1.0f;

			float avatarWidgetRightEdgeY = m_Rules.AvatarWidget_ScreenY;
			// With two or three widgets the three-player X array is used, with four the
			// four-player one; the chosen array needs at least AvatarWidgets.Count entries or the
			// index below throws.
			float[] avatarWidgetPositions = (AvatarWidgets.Count <= 3) ? m_Rules.ThreePlayer_AvatarWidget_ScreenX : m_Rules.FourPlayer_AvatarWidget_ScreenX;
			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				var targetPos = new Vector2(avatarWidgetPositions[i], avatarWidgetRightEdgeY);

				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				RectTransform playerAvatarRt = playerAvatar.transform as RectTransform;
				playerAvatar.AnimalMode = AnimalDisplayMode.Hidden;
				playerAvatar.ShowName = true;
				playerAvatar.WidgetScale = widgetScale;
				playerAvatar.ShouldUpdateUI = false;

				Sequence s = DOTween.Sequence();
				// Widget i waits i * 0.1 s, so with four widgets the last starts at 0.3 s.
				s.AppendInterval(avatarWidgetDelayBetween + i * avatarWidgetDelayBetweenWithinCategory);

				Sequence anim = DOTween.Sequence();
				anim.Insert(0.0f, playerAvatarRt.DOAnchorPos(targetPos, avatarWidgetMovetime).SetEase(FranticsCustomEases.OutBouncySmall025()));
				anim.Insert(0.0f, playerAvatarRt.DOScale(widgetScale, avatarWidgetMovetime).SetEase(FranticsCustomEases.OutBouncySmall025()));
				s.Append(anim);

				s.AppendInterval(avatarSparkle1Delay);

				// Every sequence has the same length after its delay, so the last-started one ends
				// last, and waiting on it covers all widgets.
				if(i == AvatarWidgets.Count - 1)
				{
					// last player will wait for the above to finish
					yield return s.WaitForCompletion();
				}
			}

			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				playerAvatar.WidgetScale = widgetScale;
			}
		}
	}
}
