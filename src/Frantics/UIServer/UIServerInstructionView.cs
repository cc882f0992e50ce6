/*
 * Server loading and instruction screen. OnEnable creates the message widget once, creates a fresh
 * score table, shows the blinking loading container and subscribes to two KNEvents events;
 * OnDisable reverses each of these and destroys the table. When players arrive in the level, the
 * table builds avatar widgets marked as waiting, and each ready-to-play event clears the flag for
 * the matching player. SetInstructions plays the level's loading tutorial and tracks whether it
 * has finished; HaveShownAllInstructionsAtLeastOnce reports that. ContinueFromPause stops the
 * blinking and hides the loading container.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.UI;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
	public class UIServerInstructionView : BaseGameObject
	{
		[SerializeField]
		private RectTransform m_PressReadyContainer = null;
		[SerializeField]
		private RectTransform m_LoadingContainer = null;
		[SerializeField]
		private List<Graphic> m_ReadyGraphics = null;
		[SerializeField]
		private GameObject m_MessageWidgetPrefab = null;

		[Header("Score Table")]
		[SerializeField]
		private GameObject m_ScoreTableWidgetPrefab = null;

		[SerializeField]
		private float m_ReadyCycle = 0.1f;

		private UIServerMessageWidget m_MessageWidget = null;
		private UIServerScoreTable m_ScoreTable = null;
		private List<PlayerData> m_Players;
		/// <summary>
		/// Starts true, so before any SetInstructions call the instructions count as shown.
		/// </summary>
		private bool m_InstructionsHavePlayedAtLeastOnce = true;
		[SerializeField]
		private UITutorialAnimation m_TutorialAnimation;
		private Coroutine m_BlinkCoroutine;

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_MessageWidget == null)
			{
				// Created only once and kept across disable/enable cycles, unlike the score table.
				m_MessageWidget = Instantiate(m_MessageWidgetPrefab, cachedTransform).GetComponent<Frantics.UI.UIServerMessageWidget>();
				m_MessageWidget.ReactToEvents = false;
			}
			m_LoadingContainer.gameObject.SetActive(true);
			m_PressReadyContainer.gameObject.SetActive(false);
			// A new table is created on each enable; OnDisable destroys it, keeping exactly one
			// per enabled period.
			InstatiateScoreTable();

			var graphic = m_LoadingContainer.transform.GetChild(0).GetComponent<Graphic>();
			// Stops any earlier blink loop before starting another, so re-enabling never leaves
			// two loops fading the same graphic.
			m_BlinkCoroutine = this.StopCoroutineSafely(m_BlinkCoroutine);
			m_BlinkCoroutine = StartCoroutine(Blink(new List<Graphic> { graphic }));

			KNEvents.Instance.AddListener<OnPlayersInLevelReadyEvent>(OnPlayersInLevel);
			KNEvents.Instance.AddListener<ReadyToPlayMessageEvent>(OnReadyToPlay);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Also ends the blink loop and any pending delayed ContinueFromPauseCR.
			StopAllCoroutines();
			m_MessageWidget.HideHint();
			m_TutorialAnimation.HideAnimation(true);
			if (m_ScoreTable != null)
			{
				Destroy(m_ScoreTable.gameObject);
				m_ScoreTable = null;
			}

			KNEvents.Instance.RemoveListener<OnPlayersInLevelReadyEvent>(OnPlayersInLevel);
			KNEvents.Instance.RemoveListener<ReadyToPlayMessageEvent>(OnReadyToPlay);
		}

		private void InstatiateScoreTable()
		{
			var scoreTableGO = Instantiate(m_ScoreTableWidgetPrefab);
			// The parent is set without a local-space override, so scale and anchored position are
			// reset explicitly below.
			scoreTableGO.transform.SetParent(transform);

			m_ScoreTable = scoreTableGO.GetComponent<UIServerScoreTable>();

			var scoreTableRectT = (RectTransform)scoreTableGO.transform;
			scoreTableRectT.localScale = Vector3.one;
			scoreTableRectT.anchoredPosition = Vector3.zero;

			//customization doesnt have score table at all
			if(FlowManager.Instance.GetActiveGame().levelName == EssentialSceneNames.SCENE_CUSTOMIZATION)
				m_ScoreTable.gameObject.SetActive(false);
		}

		private void OnReadyToPlay(ReadyToPlayMessageEvent e)
		{
			// Widgets are matched by player Guid; an unknown Guid yields null and is ignored.
			PlayerAvatarWidget player = m_ScoreTable.AvatarWidgets.FirstOrDefault(w => w.Player.Guid == e.PlayerGuid);
			if (player)
			{
				player.IsWaitingForReady = false;
			}
		}

		private void OnPlayersInLevel(OnPlayersInLevelReadyEvent e)
		{
			D.CoreLog("OnPlayersInLevel - Players: " + e.Players.Count);
			m_Players = e.Players;
			m_ScoreTable.CreateScoreTables(m_Players);

			// New widgets hide their score display and show a waiting state until the matching
			// ready event arrives.
			m_ScoreTable.AvatarWidgets.ForEach((w) => { w.Mode = DisplayMode.None; w.IsWaitingForReady = true; w.IsAnimated = true; });

			BlinkReady();
		}

		public void SetInstructions(MiniGame game, bool shouldWaitUntilInstructionsDone)
		{
			// Reset here, then set back to true either by the tutorial's completion callback or
			// immediately below when the caller does not wait for the instructions.
			m_InstructionsHavePlayedAtLeastOnce = false;
			m_TutorialAnimation.HideAnimation(false);
			gameObject.SetActive(true);

			var loadingDef = MinigameLoadingDefinitionsManager.Instance.GetDefinition(game.levelName);
			if (loadingDef != null)
			{
				if (loadingDef.LoadingAnimation != null)
				{
					m_TutorialAnimation.PlayAnimation(loadingDef.LoadingAnimation, m_MessageWidget, true, shouldWaitUntilInstructionsDone, () =>
					{
						m_InstructionsHavePlayedAtLeastOnce = true;
					});
				}
			}

			if (shouldWaitUntilInstructionsDone == false) m_InstructionsHavePlayedAtLeastOnce = true;

			m_PressReadyContainer.gameObject.SetActive(false);
		}

		public void ContinueFromPause()
		{
			// Coroutines cannot be started on an inactive object, so an inactive view finishes at
			// once without the one-second delay.
			if (isActiveAndEnabled)
			{
				StartCoroutine(ContinueFromPauseCR());
			}
			else
			{
				ContinueFromPauseEnd();
			}
		}

		private void ContinueFromPauseEnd()
		{
			m_TutorialAnimation.ContinueFromPause();
			m_BlinkCoroutine = this.StopCoroutineSafely(m_BlinkCoroutine);
			m_LoadingContainer.gameObject.SetActive(false);
		}

		private IEnumerator ContinueFromPauseCR()
		{
			yield return new WaitForSeconds(1);
			ContinueFromPauseEnd();
			
		}

		private void BlinkReady()
		{
			// Does nothing while the view's own GameObject is inactive.
			if (!gameObject.activeSelf) return;
			m_LoadingContainer.gameObject.SetActive(false);
			if (FlowManager.Instance.GetActiveGame().levelName != EssentialSceneNames.SCENE_CUSTOMIZATION)
			{
			}
		}

		/// <summary>
		/// Loops until stopped: fades each non-null graphic to 0.05 alpha over m_ReadyCycle, waits,
		/// fades back to 1, then waits again. With 0.1 a full cycle takes 0.2 s. The fades ignore
		/// time scale, while the waits use scaled time.
		/// </summary>
		IEnumerator Blink(List<Graphic> toBlink)
		{
			while (true)
			{
				for (int i = 0; i < toBlink.Count; i++)
				{
					var graph = toBlink[i];
					if (graph != null) graph.CrossFadeAlpha(0.05f, m_ReadyCycle, true);
				}
				yield return new WaitForSeconds(m_ReadyCycle);
				for (int i = 0; i < toBlink.Count; i++)
				{
					var graph = toBlink[i];
					if (graph != null) graph.CrossFadeAlpha(1f, m_ReadyCycle, true);
				}
				yield return new WaitForSeconds(m_ReadyCycle);
			}
		}

		public bool HaveShownAllInstructionsAtLeastOnce()
		{
			return m_InstructionsHavePlayedAtLeastOnce;
		}
	}
}
