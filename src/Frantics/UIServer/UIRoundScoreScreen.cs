/*
 * Runs the end-of-round score screen for the avatar widgets. OnRoundStart records which players
 * hold the DoubleScore boost and clears the point totals. While the component is enabled, point
 * events add to a total for each player Guid. AnimatePlayerEnd moves the widgets from their
 * score-table slots into a centred row, then plays either the staged score reveal or a "nobody
 * won" announcement. Hide moves the widgets back to the table. m_IsHiding lets OnDisable take the
 * announcer down if hiding was interrupted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;
using Frantics.PlayerComponents;
using TMPro;
using Frantics.Core;
using GalvoNor;
using Frantics.Boosts;

namespace Frantics.UIServer
{
	public partial class UIRoundScoreScreen : BaseGameObject, ISceneContextInjector
	{
		[SerializeField]
		GameObject m_TextScorePrefab;
		[SerializeField]
		ResultScreenRules m_Rules;

		[SerializeField]
		Transform m_Panel;
		[SerializeField]
		RectTransform m_PointyHat;
		[SerializeField]
		VerticalLayoutGroup m_LayoutGroup;
		/// <summary>
		/// Keyed by player Guid; sums Addition from every point event received while enabled and is
		/// emptied by OnRoundStart.
		/// </summary>
		Dictionary<string, int> m_PlayerPoints = new Dictionary<string, int>();
		/// <summary>
		/// True for players who held a DoubleScore boost when the round started; AnimateScore uses
		/// it to halve and later redouble their totals.
		/// </summary>
		Dictionary<string, bool> m_PlayerHazPointyHat = new Dictionary<string, bool>();
		/// <summary>
		/// Raised when a hide starts and cleared in OnEnable.
		/// </summary>
		private bool m_IsHiding;

		public ServerSceneContext SceneContext { get; set; }
		/// <summary>
		/// Write-only; forwards straight to the layout group's spacing.
		/// </summary>
		public float Spacing { set { m_LayoutGroup.spacing = value; } }
		// Access to all avatar widgets
		public List<PlayerAvatarWidget> AvatarWidgets { get { return SceneContext.ServerUI.AvatarWidgets; } }
		public GameRules GameRules { get; set; }
		public UIAnnouncer Announcer { get; set; }
		public Camera UICamera { get; set; }

		protected override void Start()
		{
			base.Start();
			this.Inject(gameObject);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_IsHiding = false;

			// Registered only while enabled, so points gained while the screen is disabled are
			// never counted.
			KNEvents.Instance.AddListener<OnPlayerGainedPointsEvent>(OnPlayerGainedPointsEvent);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			KNEvents.Instance.RemoveListener<OnPlayerGainedPointsEvent>(OnPlayerGainedPointsEvent);
			if(m_IsHiding)
			{
				HideAnnouncer();
			}
		}

		/// <summary>
		/// Returns the world position of the idx-th score-table row; an out-of-range idx logs an
		/// error and yields Vector2.zero.
		/// </summary>
		public Vector2 GetScoretablePosition(int idx)
		{
			if(idx < 0 || idx >= m_LayoutGroup.transform.childCount)
			{
				D.CoreError("GetScoretablePosition invalid idx: " + idx);
				return Vector2.zero;
			}

			Transform child = m_LayoutGroup.transform.GetChild(idx);
			return child.transform.position;
		}

		public void UpdateScoreTable()
		{
			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				AvatarWidgets[i].VisualizeHearts(true);
			}
		}

		void OnPlayerGainedPointsEvent(OnPlayerGainedPointsEvent e)
		{
			if(AvatarWidgets == null)
			{
				return;
			}
			// Events for a player index with no widget are dropped.
			if(AvatarWidgets.Count <= e.PlayerIndex)
			{
				return;
			}
			var guid = AvatarWidgets[e.PlayerIndex].Player.Guid;
			// The first event for a Guid creates its entry; later events add to it.
			if(!m_PlayerPoints.ContainsKey(guid))
			{
				m_PlayerPoints.Add(guid, e.Addition);
			}
			else
			{
				m_PlayerPoints[guid] += e.Addition;
			}
		}

		/// Cache inital round state
		public void OnRoundStart(List<ServerPlayer> players)
		{
			m_PlayerHazPointyHat.Clear();
			foreach(var player in players)
			{
				// Guids must be distinct in players, since Dictionary.Add throws on a duplicate
				// key.
				m_PlayerHazPointyHat.Add(player.Guid, player.HasTypeOfBoost(BoostType.DoubleScore));
			}
			m_PlayerPoints.Clear();
		}

		public IEnumerator AnimatePlayerEnd(bool isTimedGame = false)
		{
			// Log time
			D.CoreLog("AnimatePlayerEnd - time: " + Time.time);

			// Play audio
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_ROUNDSCORESCREEN_AVATARSIDETOCENTER);

			// Set layout spacing for the movement
			RectTransform panelRt = m_Panel.transform as RectTransform;
			var panelWidth = panelRt.rect.width; // panel width

			float showPointsInTableTime = 0.5f;
			float avatarWidgetDelayBetween = 0.2f;

			float middleTransitionDelay = 0.2f;

			float ballBounceInDelay = 0.21f;

			float separationBetweenWidgets = 386;

			float scoreTableX = -83;
			float spacing = -20f;

			float widgetScale = 1.3f;

			// Center panel for final position
			float panelWidgetCenter = (AvatarWidgets.Count - 1) * 0.5f * separationBetweenWidgets + spacing;

			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				// Assumes the layout group has at least as many children as there are widgets.
				Transform tableChild = m_LayoutGroup.transform.GetChild(i);
				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				GameObject playerAvatarObj = playerAvatar.gameObject;

				Vector3 scoretablePos = tableChild.transform.position;
				Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(UICamera, scoretablePos);
				RectTransform playerAvatarRt = playerAvatarObj.transform as RectTransform;

				playerAvatar.RemoveSplat();
				playerAvatar.WidgetScale = widgetScale;
				playerAvatar.ShouldUpdateUI = false;

				Vector2 localScorePos;
				// The table row's world position is converted to the panel's local space. The
				// widget is then reparented while keeping its world position, and its anchored
				// position is set so the move starts exactly at its table row.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Panel.transform as RectTransform, screenPos, UICamera, out localScorePos);
				playerAvatarRt.SetParent(m_Panel, true);
				playerAvatarRt.anchoredPosition = localScorePos;

				Sequence s = DOTween.Sequence();
				// Widget i starts after 0.2 + i * 0.21 s; its animal is shown just as its move
				// begins.
				s.AppendInterval(avatarWidgetDelayBetween + i * ballBounceInDelay);
				s.AppendCallback(delegate () { playerAvatar.AnimalMode = AnimalDisplayMode.Shown; });

				Vector2 targetPos = new Vector2(i * separationBetweenWidgets - panelWidgetCenter, scoreTableX);
				s.Append(playerAvatarRt.DOAnchorPos(targetPos, showPointsInTableTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
				s.AppendInterval(middleTransitionDelay);
				// Inserted at the move's start time, so scaling runs in parallel with the move
				// rather than after it.
				s.Insert(avatarWidgetDelayBetween + i * ballBounceInDelay, playerAvatarRt.DOScale(widgetScale, showPointsInTableTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
				if(i == AvatarWidgets.Count-1)
				{
					// last player will wait for the above to finish
					yield return s.WaitForCompletion();
				}
			}

			// Any positive total chooses the staged score reveal; otherwise the nobody-won
			// announcer is shown.
			bool hasScoreChange = m_PlayerPoints.Select(k => k.Value).Any(k => k > 0);
			if(hasScoreChange)
			{
				yield return StartCoroutine(AnimateScore(isTimedGame));
			}
			else
			{
				// Nobody won
				yield return Announcer.ShowAnnouncer("GEN_NobodyWonRound".NapLocalized(), UIAnnouncer.EMedal.None).WaitForCompletion();
				yield return new WaitForSeconds(0.1f);
			}

			// Position back
			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				playerAvatar.WidgetScale = widgetScale;
			}
		}


		/// <summary>
		/// Builds a temporary "+N" label that drops in from above, pauses, then flies to the
		/// player's score text. With a pointy hat it first shows half of change, then the hat
		/// appears and the label switches to the full value. The score text then counts up from
		/// PointsCount - change to PointsCount over 0.4 s. Example: PointsCount 7 and change 4 with
		/// a hat shows +2, then +4, and counts 3 to 7.
		/// </summary>
		Sequence AnimateSingleScoreChange(PlayerAvatarWidget playerWidget, int change, bool hasPointyHat = false)
		{
			// Log
			D.CoreLog("AnimateSingleScoreChange - change: " + change + ", time: " + Time.time);
			RectTransform panelRt = m_Panel.transform as RectTransform;
			Rect panelRect = panelRt.rect; // panel width
			int roundStartPoints = playerWidget.Player.PointsCount - change;

			float pointsStartInDelay = 0.165f;
			float pointsShowTime = 0.24f;
			float pointsMoveTime = 0.165f;

			GameObject textPrefab = m_TextScorePrefab;
			RectTransform pointsRt = Instantiate(textPrefab, m_Panel).transform as RectTransform;
			pointsRt.localScale = new Vector3(2.0f, 2.0f, 2.0f);
			pointsRt.localPosition = Vector3.zero;
			pointsRt.anchoredPosition = new Vector2(0f, 600f);

			Sequence s = DOTween.Sequence();
			// Move in
			Vector2 showPos = new Vector2(0.0f, panelRect.height / 4.0f);
			s.Append(pointsRt.DOAnchorPos(showPos, pointsStartInDelay).SetEase(FranticsCustomEases.OutBouncySmall025()));
			s.AppendInterval(pointsShowTime);

			// Move to position
			Transform scoreTextParent = playerWidget.GetScoreTextTransform();
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(UICamera, scoreTextParent.position);
			Vector2 localScorePos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Panel as RectTransform, screenPos, UICamera, out localScorePos);
			// Fixed offset from the score text's position to where the label lands.
			localScorePos.x += 183f;
			localScorePos.y += 109f;

			TextMeshProUGUI scoreText = pointsRt.GetComponent<TextMeshProUGUI>();
			// Integer division, so an odd change shows its rounded-down half.
			scoreText.SetNapText("+" + (hasPointyHat ? change / 2 : change));
			Sequence pointsInTable = DOTween.Sequence();
			pointsInTable.Insert(0f, pointsRt.DOAnchorPos(localScorePos, pointsMoveTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
			pointsInTable.Insert(0f, pointsRt.DOScale(Vector3.one, pointsMoveTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
			s.Append(pointsInTable);

			if(hasPointyHat)
			{
				s.Append(PointyHatAnimAt(localScorePos));
				s.AppendCallback(delegate ()
				{
					scoreText.SetNapText("+" + change);
					AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_DOUBLEPOINTS);
				});
				s.AppendInterval(0.4f);
				s.Append(m_PointyHat.DOScale(0f, 0.2f));
			}

			float textAnimTime = 0.4f;
			TextMeshProUGUI textObj = scoreTextParent.GetComponent<TextMeshProUGUI>();
			s.AppendCallback(delegate ()
			{
				// Animate the count of the score
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_ROUNDSCORESCREEN_SCORE);
				StartCoroutine(this.AnimateTextCount(textObj, roundStartPoints, playerWidget.Player.PointsCount, textAnimTime, true));
			});
			s.AppendInterval(textAnimTime);
			// The label is destroyed only after the count animation's time has passed.
			s.AppendCallback(delegate ()
			{
				playerWidget.ShouldUpdateScoreVisual = true;
				Destroy(pointsRt.gameObject);
			});

			if(playerWidget.ShowLives)
			{
				s.AppendCallback(delegate ()
				{
					StartCoroutine(playerWidget.ShrinkHearts());
				});
			}

			return s;
		}

		Sequence ShowAnnouncer(int announcementIdx)
		{
			// An index beyond the configured announcements, a null entry or an empty option list
			// yields an empty sequence and shows nothing.
			if(GameRules.ScoreScreenAnnouncements.Length <= announcementIdx)
			{
				return DOTween.Sequence();
			}
			GameRules.ScoreAnnouncements option = GameRules.ScoreScreenAnnouncements[announcementIdx];
			if(option == null || option.Options.Length == 0)
			{
				return DOTween.Sequence();
			}
			string text = option.Options[UnityEngine.Random.Range(0, option.Options.Length)];
			// The medal enum value is the index plus one, so index 0 maps to value 1.
			UIAnnouncer.EMedal medal = (UIAnnouncer.EMedal)(announcementIdx + 1);
			return Announcer.ShowAnnouncer(text.NapLocalized(), medal);
		}

		Sequence HideAnnouncer()
		{
			return Announcer.HideAnnouncer();
		}

		Sequence PointyHatAnimAt(Vector2 pos)
		{
			float showTime = 0.65f;
			// Moved to the last sibling so the hat draws above everything else under its parent.
			m_PointyHat.transform.SetSiblingIndex(m_PointyHat.transform.parent.childCount - 1);
			var image = m_PointyHat.GetComponent<Image>();
			Color col = image.color;
			col.a = 0.0f;
			image.color = col;
			// Starts 100 units above the target, at scale 3 and fully transparent, then shrinks to
			// 1.5 while fading in over 0.65 s.
			var pos2 = pos;
			pos2.y += 100.0f;
			m_PointyHat.anchoredPosition = pos2;
			m_PointyHat.localScale = Vector3.one * 3.0f;
			Sequence seq = DOTween.Sequence();
			seq.Insert(0.0f, m_PointyHat.DOScale(1.5f, showTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
			seq.Insert(0.0f, image.DOFade(1.0f, showTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
			return seq;
		}

		IEnumerator HideAnnouncerIfShown()
		{
			// A nobody-won announcer is left on screen only when no total is positive; the scoring
			// path hides its own announcers after each group.
			bool hasScoreChange = m_PlayerPoints.Select(k => k.Value).Any(k => k > 0);
			if(!hasScoreChange)
			{
				yield return Announcer.HideAnnouncer().WaitForCompletion();
			}
		}

		IEnumerator AnimateScore(bool isTimedGame = false)
		{
			D.CoreLog("AnimatePlayerEnd - isTimedGame: " + isTimedGame + ", time: " + Time.time);
			// Hat players' totals are halved so they group by base points; example: 6 becomes 3,
			// is grouped as 3, and is passed on as 6 at the doubling below.
			foreach(var kvp in m_PlayerHazPointyHat)
			{
				if(kvp.Value)
				{
					if(m_PlayerPoints.ContainsKey(kvp.Key))
					{
						m_PlayerPoints[kvp.Key] /= 2;
					}
				}
			}
			// Players with the same positive total form one group, highest total first; each group
			// animates together.
			List<IGrouping<int, KeyValuePair<string, int>>> groups = m_PlayerPoints
				.Where(kvp => kvp.Value > 0)
				.GroupBy(kvp => kvp.Value)
				.OrderByDescending(kv => kv.Key)
				.ToList();
			// Wait for all
			List<Sequence> waitForAll = new List<Sequence>();
			for(int g = 0; g < groups.Count; ++g)
			{
				waitForAll.Clear();
				foreach(var kvp in groups[g])
				{
					string guid = kvp.Key;
					int value = kvp.Value;

					PlayerAvatarWidget playerAvatar = AvatarWidgets.FirstOrDefault(p => p.Player.Guid == guid);
					bool hasPointyHat = m_PlayerHazPointyHat.ContainsKey(guid) && m_PlayerHazPointyHat[guid];
					if(hasPointyHat)
					{
						value = value * 2;
					}

					Sequence individualAnimSeq = AnimateSingleScoreChange(playerAvatar, value, hasPointyHat);
					waitForAll.Add(individualAnimSeq);
				}

				// In lives mode a group key of 3 gives index 0 and a key of 1 gives index 2;
				// otherwise the group's rank g is used.
				var announcementIdx = GameRules.IsPointsDecidingAnnouncements
					? (3 - groups[g].Key) // show animation based on how many lives left
					: g; // show animation based on which place in the list of players sorted by points
				// Each group's announcer is awaited first, then every player sequence, then the
				// hide, so groups run strictly one after another.
				yield return ShowAnnouncer(announcementIdx).WaitForCompletion();
				for(int i = 0; i < waitForAll.Count; ++i)
				{
					yield return waitForAll[i].WaitForCompletion();
				}

				yield return HideAnnouncer().WaitForCompletion();
			}

			// Position back
			for(int i = 0; i < AvatarWidgets.Count; ++i)
			{
				// Score visuals stop updating once all groups have been shown.
				AvatarWidgets[i].ShouldUpdateScoreVisual = false;
			}

			yield return new WaitForPlatypusRealtime(0.124f);
		}

		/// Hides the announcer (if it's still shown) and moves the avatars in place to their panel positions
		public IEnumerator Hide()
		{
			// Play audio
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_ROUNDSCORESCREEN_AVATARCENTERTOSIDE);

			m_IsHiding = true;
			yield return StartCoroutine(HideAnnouncerIfShown());

			// Set layout spacing for the movement
			RectTransform panelRt = m_Panel.transform as RectTransform;
			var panelWidth = panelRt.rect.width; // panel width

			float showPointsInTableTime = 0.6f;
			float avatarWidgetDelayBetween = 0f;

			float middleTransitionDelay = 0.3f;

			float ballBounceInDelay = 0.1f;

			int avatarCount = AvatarWidgets.Count;
			for(int i = 0; i < avatarCount; ++i)
			{
				Transform tableChild = m_LayoutGroup.transform.GetChild(i);

				Vector3 scoretablePos = tableChild.transform.position;
				Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(UICamera, scoretablePos);
				Vector2 localScorePos;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Panel.transform as RectTransform, screenPos, UICamera, out localScorePos);

				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				RectTransform playerAvatarRt = playerAvatar.transform as RectTransform;
				DisplayMode startMode = playerAvatar.Mode;

				Sequence s = DOTween.Sequence();
				s.AppendInterval(avatarWidgetDelayBetween + i * ballBounceInDelay);
				s.AppendCallback(delegate ()
				{
					playerAvatar.AnimalMode = AnimalDisplayMode.ShownRotated;
					playerAvatar.Mode = DisplayMode.ScoreNumberSide;
				});

				s.Append(playerAvatarRt.DOAnchorPos(localScorePos, showPointsInTableTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
				s.AppendInterval(middleTransitionDelay);

				float scale = SceneContext != null ? SceneContext.ServerUI.Setting.ScoreTableSetup.WidgetScale : tableChild.localScale.x;
				s.Insert(avatarWidgetDelayBetween + i * ballBounceInDelay, playerAvatarRt.DOScale(scale * Vector3.one, showPointsInTableTime).SetEase(FranticsCustomEases.OutBouncySmall025()));

				// All widgets share one move length, so the last-started one finishes last.
				if(i == avatarCount - 1)
				{
					// last player will wait for the above to finish
					yield return s.WaitForCompletion();
				}
			}

			// Position back
			int numWidgets = AvatarWidgets.Count;
			// In case the relativeChildScale was changed remember to set it back evt.
			for(int i = 0; i < numWidgets; ++i)
			{
				Transform tableChild = m_LayoutGroup.transform.GetChild(i);
				float scale = SceneContext != null ? SceneContext.ServerUI.Setting.ScoreTableSetup.WidgetScale : tableChild.localScale.x;
				PlayerAvatarWidget playerAvatar = AvatarWidgets[i];
				playerAvatar.WidgetScale = scale;
			}
		}
	}
}
