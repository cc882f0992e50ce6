/*
 * Runs the Lock rounds on top of a generic game state machine. Level start leads to the game
 * intro, then the round intro, then the round, and a round reset loops back to the round intro.
 * Both bomb spawner sets stay inactive until a round begins. During the round, each update retunes
 * the main spawners' min and max intervals from rule curves, keyed on the seconds since the round
 * started. Spawners are paused when round finalizing starts or the results show. When the game
 * timer ends, each player not killed by a bomb wins and gains one point.
 */
using System.Collections;
using UnityEngine;
using GalvoNor;
using Frantics.Core;
using Frantics.Spawners;
using Frantics.UIClient;
using Frantics.TheFox;
using static Frantics.PlayerComponents.ServerPlayer;

namespace Frantics.Lock {
	public class LockGameState : GameStateBase, ILockSceneContextInjector {
		[SerializeField]
		private ObjectSpawnerController[] m_BombSpawners;
		[SerializeField]
		private ObjectSpawnerController[] m_TutorialBombSpawners;
		[SerializeField]
		private FoxDramaController m_FoxDramaController;
		[SerializeField]
		private LockThrowBomb m_ThrowBomb;

		/// <summary>
		/// Time.time when the main game began, reset after a practice round. OnRoundUpdate
		/// subtracts it to get elapsed seconds: a start at 30 s read at 45 s evaluates both curves
		/// at 15.
		/// </summary>
		private float m_MainGameStartTimeStamp;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake () {
			base.Awake ();

            this.Inject(gameObject);
			KNEvents.Instance.AddListener<Lock_RoundFinalizingStarted> (OnRoundFinalizingStarted);
			m_UsingNewPracticeFlow = true;
		}

		protected override void Start () {
			base.Start ();

			// No bombs may spawn before a round. Disabling the spawners here also unpauses them,
			// as SetBombSpawnersActive always does.
			SetBombSpawnersActive (m_BombSpawners, false);
			SetBombSpawnersActive (m_TutorialBombSpawners, false);
		}

		protected override void OnStartLevel () {
			base.OnStartLevel ();
			SetBombSpawnersActive (m_BombSpawners, false);
			SetBombSpawnersActive (m_TutorialBombSpawners, false);

			// In a tutorial or in fast play the game camera is loaded with a zero transition time,
			// so there is no blend.
			if (LockSceneContext.Config.IsTutorial || ServerPrefs.Instance.FastPlay) {
				LockCameraController lockCamController = (LockCameraController) SceneContext.CameraController;
				lockCamController.LoadGameCamera (0f);
			}

			ChangeState (EGenericGameStates.INTRO_TO_GAME);
		}

		protected override IEnumerator OnGameIntroFinished () {
			m_PlayerManager.ChangeAllPlayerState (LockPlayer.EPlayerState.IDLE);

			return base.OnGameIntroFinished ();
		}

		protected override IEnumerator OnEnterIntroToRound (FSMState fromState) {
			// Only the tutorial's first round (CurrentRound 0) plays the how-to-win animation.
			// Every other round blends to the game camera over the rules' transition time.
			if (SceneContext.Config.IsTutorial && CurrentRound == 0) {
				yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation ();
			} else {
				LockCameraController lockCamController = (LockCameraController)SceneContext.CameraController;
				lockCamController.LoadGameCamera (LockRules.Instance.CameraTransitionTime);
			}
			yield return base.OnEnterIntroToRound (fromState);
		}

		public override void OnRoundIntroFinished () {
			base.OnRoundIntroFinished ();
			ChangeState (EGenericGameStates.ROUND);
		}

		protected override void OnRoundReset () {
			base.OnRoundReset ();
			SetBombSpawnersActive (m_BombSpawners, false);
			SetBombSpawnersActive (m_TutorialBombSpawners, false);
			m_PlayerManager.ResetPlayers();
			// LockObjectResetter listens for this event to swap in a fresh copy of its next object
			// set before the round intro starts.
			KNEvents.Instance.Raise (new Lock_RoundReset ());

			ChangeState (EGenericGameStates.INTRO_TO_ROUND);
		}

		protected override void OnGameTimerFinished () {
			base.OnGameTimerFinished ();
			((LockPlayerManager)m_PlayerManager).EndGame ();

			// Players which haven't been killed by bombs have won
			for (int i = 0; i < m_PlayerManager.Players.Count; ++i) {
				// With three players and one killed by a bomb, the other two each get WIN_ROUND
				// and one point for the current round.
				if (!((LockPlayer)m_PlayerManager.Players[i]).GetHaveBeenKilledByBomb ()) {
					m_PlayerManager.Players [i].ChangeState (EGenericPlayerState.WIN_ROUND);
					KNEvents.Instance.Raise (new OnPlayerGainedPointsEvent () {
						PlayerIndex = m_PlayerManager.Players [i].PlayerID,
						Addition = 1,
						RoundNumber = LockSceneContext.GameState.CurrentRound
					});
				}
			}
		}

		protected override IEnumerator OnEnterRound (FSMState fromState) {
			yield return base.OnEnterRound (fromState);

			// Only the main spawners are switched on; the tutorial set is left as it is.
			SetBombSpawnersActive (m_BombSpawners, true);
			m_PlayerManager.UpdateAllClientStatesUI (UIClientStates.ACTION_BUTTON);

			// This is taken after the base round entry finishes, so curve time starts when the
			// spawners go live.
			m_MainGameStartTimeStamp = Time.time;

			m_PlayerManager.ChangeAllPlayerState (LockPlayer.EPlayerState.FREE_MOVING);
			m_PlayerManager.UpdateAllClientStatesUI (UIClientStates.ACTION_BUTTON);
		}

		protected override void OnRoundUpdate () {
			base.OnRoundUpdate ();

			// The curves are applied only while in the ROUND state.
			if (Equals (CurrentState, EGenericGameStates.ROUND)) {
				// Bomb spawn min and max intervals follow the rules' curves as the main game goes on
				float spawnInterval = LockRules.Instance.m_BombSpawnMinIntervalCurve.Evaluate (Time.time - m_MainGameStartTimeStamp);
				float spawnMaxInterval = LockRules.Instance.m_BombSpawnMaxIntervalCurve.Evaluate (Time.time - m_MainGameStartTimeStamp);
				for (int i = 0; i < m_BombSpawners.Length; i++) {
					// Inactive or paused spawners are skipped, so a paused spawner keeps its last
					// intervals.
					if (m_BombSpawners[i].gameObject.activeInHierarchy && !m_BombSpawners[i].IsPaused ()) {
						m_BombSpawners [i].ChangeActiveSpawnersMinInterval (spawnInterval);
						m_BombSpawners [i].ChangeActiveSpawnersMaxInterval (spawnMaxInterval);
					}
				}
			}
		}

		protected override IEnumerator OnEnterResultRound (FSMState fromState) {
			// The spawners are paused rather than deactivated. The next OnRoundReset deactivates
			// them and clears the pause.
			SetBombSpawnersPaused (m_BombSpawners, true);
			SetBombSpawnersPaused (m_TutorialBombSpawners, true);

			((LockPlayerManager)m_PlayerManager).RoundEnd ();

			KNEvents.Instance.Raise (new Lock_RoundResult ());
			return base.OnEnterResultRound (fromState);
		}

		/// <summary>
		/// Subscribed in Awake. Gives the same pause as on entering results, but triggered by the
		/// finalizing event.
		/// </summary>
		private void OnRoundFinalizingStarted (Lock_RoundFinalizingStarted e) {
			SetBombSpawnersPaused (m_BombSpawners, true);
			SetBombSpawnersPaused (m_TutorialBombSpawners, true);
		}

		protected override void OnPracticeRoundFinishedEvent (PracticeRoundEndEvent e) {
			base.OnPracticeRoundFinishedEvent (e);

			// Restarts curve time so the main game begins at the start of the curves, not partway
			// through from practice.
			m_MainGameStartTimeStamp = Time.time;
			// Revert to initial state
			LockSceneContext.PlayerManager.ResetPlayers ();
			LockSceneContext.PoolManager.ClearBombs ();
		}

		/// <summary>
		/// Called only by name through Invoke in FoxIntroGame, so renaming it silently breaks that
		/// call.
		/// </summary>
		private void ShowBombDelayed () {
			m_ThrowBomb.Show ();
		}

		public void SetTutorialBombSpawnersActive (bool enabled) {
			SetBombSpawnersActive (m_TutorialBombSpawners, enabled);
		}

		/// <summary>
		/// A null array is ignored. Activating or deactivating always unpauses, so a set re-enabled
		/// after a result does not stay paused.
		/// </summary>
		private void SetBombSpawnersActive (ObjectSpawnerController[] bombSpawnerArray, bool enabled) {
			if (bombSpawnerArray != null) {
				for (int i = 0; i < bombSpawnerArray.Length; i++) {
					bombSpawnerArray [i].gameObject.SetActive (enabled);
					bombSpawnerArray [i].SetPaused (false);
				}
			}
		}

		private void SetBombSpawnersPaused (ObjectSpawnerController[] bombSpawnerArray, bool paused) {
			if (bombSpawnerArray != null) {
				for (int i = 0; i < bombSpawnerArray.Length; i++) {
					bombSpawnerArray [i].SetPaused (paused);
				}
			}	
		}

		public override IEnumerator FoxIntroGame () {
			// Fast play skips the fox camera and clips, spawns the real bomb at once and waits 0.1
			// s.
			if (ServerPrefs.Instance.FastPlay) {
				m_ThrowBomb.SpawnRealBomb ();
				yield return new WaitForSeconds (0.1f);
				yield break;
			}
		
			Invoke ("ShowBombDelayed", 0f);
		
			// The camera frames the fox from far, then near after 0.33 s. The intro clip plays,
			// then after 0.5 s the drop clip plays, and the bomb is thrown when it ends.
			LockCameraController lockCamController = (LockCameraController)SceneContext.CameraController;
			lockCamController.SetFoxFocusTransform (m_FoxDramaController.cachedTransform);
			lockCamController.LoadFoxFarCamera ();
			yield return new WaitForSeconds (0.33f);
			lockCamController.LoadFoxNearCamera ();
			yield return StartCoroutine (m_FoxDramaController.PlayFoxClip ("FoxIntro", AudioList.Sounds.NONE, -1));

			yield return new WaitForSeconds (0.5f);

			yield return StartCoroutine (m_FoxDramaController.PlayFoxClip ("DropBomb", AudioList.Sounds.NONE, -1));
			m_ThrowBomb.Throw ();
		
			yield return new WaitForSeconds (0.5f);
		
		}
	}
}
