/*
 * Runs the server side of a Chu practice round. On Awake it disables itself unless the scene
 * config marks a tutorial; otherwise it subscribes to landing, warning, bomb pickup and chute-pull
 * events. StartTutorial plays the movement hint and then the deploy hint. Two lists of player
 * GUIDs record who has pulled a chute and who has landed, and instructions hide when their counts
 * add up to the player count. Once every player has landed, EndTutorial unsubscribes, clears both
 * lists, waits, and raises PracticeRoundEndEvent; the first bomb pickup can also start a one-time
 * dynamite hint.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using Frantics.Core;
using Frantics.UIClient;

namespace Frantics.Chu
{
	public class PlayerOnMattress : KNBaseEvent
	{
		public string playerGUID;
	}
	
	public class ChuTutorial : BaseTutorial, IChuSceneContextInjector
	{
		#region Properties

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_Mattress;

		public ChuServerSceneContext ChuSceneContext { get; set; }

		public bool ShownDynamiteTutorial { get { return m_HasShowDynamiteTutorial; } }

		private int m_CurrentTipsIndex;

		/// <summary>
		/// Set only after the DynamiteTutorial animation has finished, not when it starts.
		/// </summary>
		private bool m_HasShowDynamiteTutorial = false;

		// Track Players show them releae or Caused chute to release
		private List<string> m_PlayersDeploy = new List<string>();

		// track players landed
		private List<string> m_PlayersLanded = new List<string>();

		#endregion

		#region Unity Functions

		protected override void Awake()
		{
			base.Awake();

			// Runs before the tutorial check, so injection happens even when the component then
			// disables itself.
			this.Inject(this.gameObject);

			// Returning before the AddListener calls means that outside tutorial mode none of the
			// handlers below are ever registered.
			if ( this.SceneContext.Config.IsTutorial == false )
			{
				this.enabled = false;
				return;
			}

			KNEvents.Instance.AddListener<ChuPlayer.PlayerLanded>(this.OnPlayerReachedGround);
			KNEvents.Instance.AddListener<ChuServerUI.ReachedWarning>(this.OnReachedWarning);
			KNEvents.Instance.AddListener<ChuPlayer.PickedUpBomb>(this.OnPickedUpBomb);
			KNEvents.Instance.AddListener<ChuPlayer.PlayerPulledChute>(this.OnPlayerPulledChute);
		}
		#endregion
		
		public override void StartGame()
		{
			base.StartGame();
			this.RemoveMattress();
			((ChuCameraController)this.ChuSceneContext.CameraController).SetMainCamera();
		}
		
		public void RemoveMattress()
		{
			if ( this.m_Mattress != null )
			{
				m_Mattress.gameObject.SetActive(false);
			}
		}

		private void OnPickedUpBomb(ChuPlayer.PickedUpBomb e)
		{
			// Unsubscribes on the first pickup whether or not the hint is shown, so this check
			// runs at most once for this component.
			KNEvents.Instance.RemoveListener<ChuPlayer.PickedUpBomb>(this.OnPickedUpBomb);

			if ( ShouldShowDynamiteTutorial )
			{
				this.StartCoroutine(this.DynamiteTutorial());
				// The persisted prefs flag is set as soon as the coroutine starts;
				// m_HasShowDynamiteTutorial waits until the animation ends.
				ServerPrefs.Instance.ShownDynamiteTutorial = true;
			}
		}

		private bool ShouldShowDynamiteTutorial
		{
			get {
				D.GameLog("ShouldShowDynamiteTutorial - tutmode: " + ServerPrefs.Instance.TutorialMode + ", ShownDynamiteTutorial: " + ServerPrefs.Instance.ShownDynamiteTutorial);
				// True for TUTORIAL_MODE_ALWAYS, or for TUTORIAL_MODE_ONLY_FIRST_PACK while the
				// prefs flag is still false; any other mode gives false.
				return ( ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ALWAYS ||
				         ( ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ONLY_FIRST_PACK && ServerPrefs.Instance.ShownDynamiteTutorial == false ) );
			}
		}

		protected override void SpecificActionAfterCalibration()
		{
			// The action button stays disabled for the round until DynamiteTutorial enables it
			// again.
			this.SetActionButtonEnable(false);

			((ChuPlayerManager)this.ChuSceneContext.PlayerManager).StartJump();
			((ChuPlayerManager)this.ChuSceneContext.PlayerManager).StartRound();

			// Example: when PlayerCount equals MinPlayersForWideLevel, the wide camera is used;
			// one player fewer gives the normal main camera.
			if ( this.ChuSceneContext.PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel )
			{
				((ChuCameraController)this.ChuSceneContext.CameraController).SetMainCameraWide();
			}
			else
			{
				((ChuCameraController)this.ChuSceneContext.CameraController).SetMainCamera();
			}

			this.ChuSceneContext.PlayerMovementFrame.StartRound();

			AudioHelper.PlayAudio(AudioList.Sounds.CHU_START_ROUND);

			this.ChuSceneContext.LevelManager.SetItemsMoving(true);

			this.ChuSceneContext.SpecificGameState.DistanceIndicator.gameObject.SetActive(true);
		}

		public override void StartTutorial()
		{
			((ChuCameraController)this.ChuSceneContext.CameraController).SetStartupCamera(1f);
			this.StartCoroutine(this.MovementTutorial());
			this.SetActionButtonEnable(false);
		}

		public IEnumerator MovementTutorial()
		{
			this.SetClientUIStates(UIClientStates.LOOK_AT_TV);
			yield return this.PlayControlAnimation("MoveTutorial");
			// Started as its own coroutine once the movement animation has finished playing.
			this.StartCoroutine(this.DeployTutorialCoroutine()); // Move to show deploy even if Movement doesn't see deplpoy
		}

		private IEnumerator DeployTutorialCoroutine()
		{
			// Delay being able to click deploy
			yield return new UnityEngine.WaitForSeconds(ChuRules.Instance.MovePracticeTime); // Wait until you can hit deploy
			yield return this.PlaySecundaryControlAnimation("DeployTutorial", ChuRules.Instance.SecundaryControlHoldTime);
		}
		
		private void OnReachedWarning(ChuServerUI.ReachedWarning e)
		{
		}
		
		private IEnumerator SlowDownAtWarning()
		{
			yield return new WaitForPlatypusRealtime(this.ChuSceneContext.ChuRules.DelaySlowDown); // Let things settle then freeze
		}

		private void OnPlayerPulledChute(ChuPlayer.PlayerPulledChute e)
		{
			// Track Players show them release or caused release
			if ( !m_PlayersDeploy.Contains(e.playerGUID) )
			{
				m_PlayersDeploy.Add(e.playerGUID);
				ChuSceneContext.PlayerManager.UpdateClientState(e.playerGUID, UIClientStates.LOOK_AT_TV);
			}
			// Example: with 4 players, 3 chute pulls plus 1 landing gives a sum of 4, which hides
			// the instructions. A player found in both lists counts twice.
			if ( m_PlayersDeploy.Count + m_PlayersLanded.Count == this.ChuSceneContext.PlayerManager.Players.Count )
			{
				// Done with Deploy turn off any instructions
				HideAnyTutorialAnimation();
			}
		}

		private void OnPlayerReachedGround(ChuPlayer.PlayerLanded e)
		{
			if ( !m_PlayersLanded.Contains(e.player.Guid) )
			{
				m_PlayersLanded.Add(e.player.Guid);
				ChuSceneContext.PlayerManager.UpdateClientState(e.player.Guid, UIClientStates.LOOK_AT_TV);
			}
			if ( m_PlayersDeploy.Count + m_PlayersLanded.Count == this.ChuSceneContext.PlayerManager.Players.Count )
			{
				// Done with Deploy turn off any instructions
				HideAnyTutorialAnimation();
			}
			// EndTutorial removes the landing listener, so this branch can start it only once.
			if ( m_PlayersLanded.Count == this.ChuSceneContext.PlayerManager.Players.Count )
			{
				this.StartCoroutine(EndTutorial());
			}
		}

		public IEnumerator EndTutorial()
		{ // Everyone Landed Go Back to End and slab
			HideAnyTutorialAnimation();
			KNEvents.Instance.RemoveListener<ChuServerUI.ReachedWarning>(this.OnReachedWarning);
			KNEvents.Instance.RemoveListener<ChuPlayer.PlayerPulledChute>(this.OnPlayerPulledChute);
			KNEvents.Instance.RemoveListener<ChuPlayer.PlayerLanded>(this.OnPlayerReachedGround);
			// Both lists are cleared only after the listeners are removed, so no handler can
			// refill them.
			m_PlayersLanded.Clear();
			m_PlayersDeploy.Clear();
			// Waits so the landed state stays on screen for a moment before the practice round is
			// reported as ended.
			yield return new UnityEngine.WaitForSeconds(ChuRules.Instance.DelayAfterTutorialGround);
			KNEvents.Instance.Raise(new PracticeRoundEndEvent());
			yield return null;
		}

		private IEnumerator DynamiteTutorial()
		{
			this.SetActionButtonEnable(false);

			yield return this.PlaySpecificAnimation("DynamiteTutorial", -1f, true);

			m_HasShowDynamiteTutorial = true;

			// The button is re-enabled only after the dynamite animation has finished.
			this.SetActionButtonEnable(true);
		}
	}
}
