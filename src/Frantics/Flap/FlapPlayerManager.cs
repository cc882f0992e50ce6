/*
 * Runs the server side of a Flap round: it listens for kill, round and finish events, tracks
 * lives, respawns, points and the end-of-round countdown, and decides when the round is over. A
 * killed player who is not eliminated is queued for respawn after a delay, and other code takes
 * players from that queue through GetNextDeadPlayerForRespawn; an eliminated player triggers a
 * round-end check. The first finisher, or a call to EndOfLevelReached, starts a clock countdown,
 * and when it expires the players still flying are penalized. CheckIfRoundEnded and
 * OnCountdownFinished both lead to FinishCurrentRound, which shows results, plays confetti and
 * hands off to the game state, while the pre-round and round-ended events reset the shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.Particles;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using UnityEngine;
using GalvoNor;

namespace Frantics.Flap
{
	public class FlapPlayerManager : ServerPlayerManager, IFlapSceneContextInjector
	{
		/// <summary>
		/// Players waiting to respawn, in the order their respawn delay ran out. Cleared at
		/// pre-round, at round end and twice during FinishCurrentRound to drop pending respawns.
		/// </summary>
		private Queue<FlapPlayer> m_DeadPlayers = new Queue<FlapPlayer>();

		private Frantics.UI.CountdownUI m_CountdownUI;
		private bool m_CountdownActive = false;
		/// <summary>
		/// Whole seconds still shown on the clock; Update lowers it as time passes and plays a tick
		/// each time it drops.
		/// </summary>
		private int m_CountdownSecondsLeft = 0;
		/// <summary>
		/// Time.time when the countdown started; the remaining time is measured from it.
		/// </summary>
		private float m_CountdownStartTimeStamp = 0.0f;

		/// <summary>
		/// GUIDs of players who crossed the finish line this round; the code here only ever stores
		/// true. FinishCurrentRound also uses its count to decide whether the camera flies to the
		/// goal.
		/// </summary>
		private Dictionary<string, bool> m_PlayersFinished = new Dictionary<string, bool>();
		/// <summary>
		/// Turned off when the first finisher starts the countdown and turned back on at pre-round.
		/// </summary>
		private bool m_CanShowSabotageTutorial = true;

		/// <summary>
		/// True while FinishCurrentRound runs; EndOfLevelReached is ignored in that time.
		/// </summary>
		private bool m_RoundIsEnding = false;

		/// <summary>
		/// Handle to the pending EndOfLevelReachedCR, kept so the coroutine can be restarted, or
		/// stopped when the round finishes.
		/// </summary>
		private IEnumerator m_EndOfLevelCoroutine;

		/// <summary>
		/// Confetti started by FinishCurrentRound and stopped when the round-ended event arrives.
		/// </summary>
		private FranticsParticleSystem confettiParticles;

		#region Accessors
		public bool CanShowSabotageTutorial
		{
			get
			{
				return m_CanShowSabotageTutorial;
			}
		}

		/// <inheritdoc/>
		public FlapSceneContext FlapSceneContext { get; set; }
		#endregion

		/// <summary>
		/// Hands out queued players first in, first out, and returns null when nobody is waiting,
		/// so callers can poll it.
		/// </summary>
		public FlapPlayer GetNextDeadPlayerForRespawn()
		{
			if(m_DeadPlayers.Count == 0)
			{
				return null;
			}
			return m_DeadPlayers.Dequeue();
		}

		#region Unity Callbacks
		protected override void Awake()
		{
			base.Awake();

			// Listeners are added here and removed in OnDestroy, so events only reach this manager
			// while it exists.
			KNEvents.Instance.AddListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.AddListener<FlapRoundEvent>(OnFlapRoundEvent);
			KNEvents.Instance.AddListener<FlapPlayerFinishedLevel>(OnFlapPlayerFinishedLevel);

			// Finds the FlapSceneContext on this object or a parent; later methods use it for UI,
			// config, game state and AI.
			this.Inject(gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.RemoveListener<FlapRoundEvent>(OnFlapRoundEvent);
			KNEvents.Instance.RemoveListener<FlapPlayerFinishedLevel>(OnFlapPlayerFinishedLevel);
		}

		protected override void OnPlayersInitialized()
		{
			base.OnPlayersInitialized();

			// The countdown UI is only fetched here, so m_CountdownUI stays null until players are
			// initialized; OnPreRoundStarted and CheckIfRoundEnded check for that.
			m_CountdownUI = FlapSceneContext.ServerUI.GetCountdown();
			m_CountdownUI.SetClockColor(FlapSceneContext.Config.Minigame.UIColor);

			ResetLives();
		}
		#endregion

		#region Callbacks
		private void ResetLives()
		{
			this.UpdateAllPlayers<FlapPlayer>(p => p.ResetLives());
		}

		private void OnFlapRoundEvent(FlapRoundEvent e)
		{
			switch(e.State)
			{
				case FlapRoundEvent.EState.PreRoundStarted:
					OnPreRoundStarted();
					break;

				case FlapRoundEvent.EState.RoundStarted:
					break;

				case FlapRoundEvent.EState.RoundEnded:
					StartCoroutine(OnRoundEnded());
					break;
			}
		}

		private void OnPlayerKilled(FlapPlayerKilledEvent e)
		{
			// Unknown GUIDs and players that are not FlapPlayers are ignored.
			FlapPlayer player = GetPlayerFromGuid(e.PlayerGUID) as FlapPlayer;
			if(player != null)
			{
				// LoseLife decides whether the player becomes eliminated. Only then can the round
				// end; otherwise a respawn is scheduled.
				player.LoseLife();
				if(player.IsInState(FlapPlayer.EPlayerState.ELIMINATED))
				{
					CheckIfRoundEnded();
				}
				else
				{
					StartCoroutine(QueueDeadPlayerForRespawn(player));
				}
			}
		}

		/// <summary>
		/// Delays adding the player to the respawn queue by PlayerRespawnDelay seconds, so
		/// GetNextDeadPlayerForRespawn cannot return this player before then.
		/// </summary>
		private IEnumerator QueueDeadPlayerForRespawn(FlapPlayer player)
		{
			// Wait a while before respawning
			yield return new WaitForSeconds(FlapRules.Instance.PlayerRespawnDelay);
			m_DeadPlayers.Enqueue(player);
		}

		private void OnFlapPlayerFinishedLevel(FlapPlayerFinishedLevel e)
		{
			// The controller screen switches even when the GUID matches no Flap player.
			UpdateClientState(e.PlayerGUID, UIClientStates.WAIT_FOR_OTHER_PLAYERS);

			FlapPlayer player = GetPlayerFromGuid(e.PlayerGUID) as FlapPlayer;
			if(player != null)
			{
				// Give points
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
				{
					PlayerIndex 	= player.PlayerID,
					Addition		= player.GetLivesLeft(),
					RoundNumber		= FlapSceneContext.GameState.CurrentRound,
				});
				// Points equal the lives left, so finishing with 2 of 3 hearts scores 2.
				m_PlayersFinished[e.PlayerGUID] = true;

				// Start countdown
				if(!m_CountdownActive && FlapRules.Instance.CountdownWhenFirstPlayerLands)
				{
					// Runs only for the first finish of the round, and only when the rules ask for
					// it; later finishers leave the clock running.
					m_CountdownSecondsLeft = FlapRules.Instance.CountdownDuration;
					m_CountdownStartTimeStamp = Time.time;
					m_CountdownUI.ShowCountdownWithSeconds(m_CountdownSecondsLeft, CountdownUI.CountdownStyle.CLOCK, string.Empty, true, OnCountdownFinished);
					m_CountdownActive = true;

					m_CanShowSabotageTutorial = false;

                    // Tension      
                    if (FlapSceneContext.SpecificAIManager != null) {      
                        // Raises every AI to stress level 1 for the countdown.
                        FlapSceneContext.SpecificAIManager.SetAllStressLevelAI(1);      
                    }       
				}
				player.OnCrossedFinishedLine();
				// Checked after the finish is recorded, so this player already counts as done.
				CheckIfRoundEnded();
			}
		}

		protected override void Update()
		{
			base.Update();

			// Play sound on last seconds
			if(m_CountdownActive)
			{
				// Example with CountdownDuration 10: 0.3 s after the start, remaining is 9.7,
				// which is below 10, so the shown seconds become 9 and a tick plays. The next tick
				// comes when remaining falls below 9. No tick plays once remaining is negative.
				float remainingTime = FlapRules.Instance.CountdownDuration - (Time.time - m_CountdownStartTimeStamp);
				if(remainingTime < m_CountdownSecondsLeft)
				{
					m_CountdownSecondsLeft = (int)remainingTime;
					if(remainingTime >= 0.0f)
					{
						AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_WARN_SEC);
					}
				}
			}
		}
		#endregion

		
		public override void UpdateAlivePlayers()
		{
			string[] ingamePlayerGuids = Players.Select(p => p.Guid).ToArray();
			// Alive means IsAlive and not dead, finished, waiting in the respawn queue or
			// invulnerable; every player is cast to FlapPlayer here.
			string[] alivePlayerGuids  = Players.Where(p => (p.IsAlive && !p.IsInState(FlapPlayer.EPlayerState.DEAD) && !p.IsInState(FlapPlayer.EPlayerState.FINISHED) && !m_DeadPlayers.Contains(p as FlapPlayer) && !((FlapPlayer)p).Invulnerable)).Select(p => p.Guid).ToArray();

			// Every player's client state gets the same two arrays.
			Players.ForEach(p => {
								p.BaseClientState.IngamePlayerGUIDs = ingamePlayerGuids;
								p.BaseClientState.AlivePlayerGUIDs = alivePlayerGuids;
							});
		}

		private void OnPreRoundStarted()
		{
			// Reset countdown
			if(m_CountdownUI != null)
			{
				// The finished callback is detached before the clock is stopped.
				m_CountdownUI.RemoveCountdownFinishedCallback(OnCountdownFinished);
				m_CountdownUI.StopCountdown();

				m_CountdownActive = false;
			}

			m_CanShowSabotageTutorial = true;
			
			m_PlayersFinished.Clear();

			m_DeadPlayers.Clear();
		}

		private IEnumerator OnRoundEnded()
		{
			m_DeadPlayers.Clear();

			ParticleHelper.StopParticleSystem(confettiParticles);

			// Every player returns to the pre-round state.
			ChangeAllPlayerState(FlapPlayer.EPlayerState.PREROUND);

			yield return null;
		}

		/// <summary>
		/// A player counts as done when out of lives or marked as finished. Example: with three
		/// players, one finished, one on 0 lives and one still flying with 2 lives, the last entry
		/// stays false and the round goes on.
		/// </summary>
		private void CheckIfRoundEnded()
		{
			// Keyed by every current player's GUID, each starting as false.
			Dictionary<string, bool> playerFinished = new Dictionary<string, bool>();
			Players.ForEach(p => playerFinished.Add(p.Guid, false));

			for(int i = 0; i < PlayerCount; i ++)
			{
				playerFinished[Players[i].Guid] = ((FlapPlayer)Players[i]).GetLivesLeft() == 0;
			}
			foreach(var kvp in m_PlayersFinished)
			{
				playerFinished[kvp.Key] = playerFinished[kvp.Key] || kvp.Value;
			}
			bool allPlayersFinished = playerFinished.All(kvp => kvp.Value);
	
			if(allPlayersFinished)
			{
				// Stop countdown
				if(m_CountdownUI != null)
				{
					// Detaching the callback keeps the clock from also calling
					// OnCountdownFinished, which would start FinishCurrentRound a second time.
					m_CountdownUI.RemoveCountdownFinishedCallback(OnCountdownFinished);
					m_CountdownUI.StopCountdown();

					m_CountdownActive = false;
				}

				StartCoroutine(FinishCurrentRound());
			}
		}

		/// <summary>
		/// Players who are neither eliminated nor finished lose UnfinishedHeartPenalty lives.
		/// Anyone still not eliminated then scores their remaining lives and is eliminated, so a
		/// player with 3 lives and a penalty of 1 scores 2.
		/// </summary>
		private void OnCountdownFinished()
		{
			// Penalize players that have not finished
			for(int i = 0; i < PlayerCount; i ++)
			{
				FlapPlayer player = Players[i] as FlapPlayer;
				if(!player.IsInState(FlapPlayer.EPlayerState.ELIMINATED) && !player.IsInState(FlapPlayer.EPlayerState.FINISHED))
				{
					// Reduce player's lives
					for(int j = 0; j < FlapRules.Instance.UnfinishedHeartPenalty; j ++)
					{
						player.LoseLife();
					}

					// If still alive, eliminate
					if(!player.IsInState(FlapPlayer.EPlayerState.ELIMINATED))
					{
						KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
						{										
							PlayerIndex 	= player.PlayerID,
							Addition		= player.GetLivesLeft(),
							RoundNumber		= FlapSceneContext.GameState.CurrentRound,
						});
						player.Eliminate();						
					}						
					// Hearts are shown at the end-of-round offset for every penalized player,
					// whether or not the penalty eliminated them.
					player.ShowUIHearts(FlapRules.Instance.HeartsUIOffsetEndOfRound);
				}
			}

			// Finish round
			StartCoroutine(FinishCurrentRound());
		}

		private IEnumerator FinishCurrentRound()
		{
			// Set first, so calls to EndOfLevelReached during the waits below are ignored.
			m_RoundIsEnding = true;

			if(m_EndOfLevelCoroutine != null) StopCoroutine(m_EndOfLevelCoroutine);

			// Get finish platform where confetti can rain down
			FlapFinishPlatform platform = ((FlapGameState)SceneContext.GameState).GetCurrentLevel().GetFinishPlatform();

			// Remove queued for respawn
			m_DeadPlayers.Clear();

			// Show Results
			UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			// Add confetti
			Vector3 particlePos = Vector3.zero;
			if(platform != null)
			{
				particlePos = platform.GetConfettiPoint().position;
			}
			else
			{
				// Viewport y 1.2 is above the top edge of the screen, so the confetti falls into
				// view.
				particlePos = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 1.2f, Camera.main.transform.position.z));	// Confetti raining above main camera a bit
			}
			confettiParticles = ParticleHelper.PlayParticleSystem(FlapRules.Instance.GoalParticleEffect, particlePos, Vector3.up);
			((FlapGameState)SceneContext.GameState).GetCurrentLevel().GetCameraAttach().Deactivate();

			// Only in the first round of a tutorial: waits for the points voice line and resumes 2
			// s before the clip ends. If no handle comes back, there is no wait.
			if(FlapSceneContext.GameState.CurrentRound <= 1 && FlapSceneContext.Config.IsTutorial)
			{
				// Wait for tutorial text about points to end
				GalvoNor.Audio.AudioClipHandle handle = AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_POINTS);
				if(handle != null)
					yield return new WaitForSeconds(handle.ClipLength - 2.0f);
			}

			// Fly to goal
			if(m_PlayersFinished.Count > 0)
			{
				((FlapCameraController)SceneContext.CameraController).LoadFinishLine(platform.GetFinishCameraPosition().position, platform.GetFirstPlayerPosition());

				// The camera flight needs a finish platform from the current level.
				yield return new WaitForSeconds(FlapRules.Instance.DelayBeforeShowingRoundResults);
			}
			else
			{
				// Nobody finished, don't wait more than this
				yield return new WaitForSeconds(0.5f);
			}

			// Cleared again because respawn coroutines may have queued players during the waits.
			m_DeadPlayers.Clear();
			for(int i = 0; i < PlayerCount; i ++)
			{
				FlapPlayer player = Players[i] as FlapPlayer;
				player.HideUIHearts();
			}

			// The game state is told only after all hearts are hidden.
			FlapSceneContext.GameState.FinishCurrentRound();

			m_RoundIsEnding = false;
		}

		/// <summary>
		/// Waits 5 s, then starts the same countdown as the first finisher unless one is already
		/// running. Unlike that path, it ignores CountdownWhenFirstPlayerLands and leaves the
		/// sabotage tutorial flag alone.
		/// </summary>
		private IEnumerator EndOfLevelReachedCR()
		{
			yield return new WaitForSeconds(5.0f);

			// Start countdown
			if(!m_CountdownActive)
			{
				m_CountdownSecondsLeft = FlapRules.Instance.CountdownDuration;
				m_CountdownStartTimeStamp = Time.time;
				m_CountdownUI.ShowCountdownWithSeconds(m_CountdownSecondsLeft, CountdownUI.CountdownStyle.CLOCK, string.Empty, true, OnCountdownFinished);
				m_CountdownActive = true;

				if(FlapSceneContext.SpecificAIManager != null) {
					FlapSceneContext.SpecificAIManager.SetAllStressLevelAI(1);
				}
			}
		}

		/// <summary>
		/// Each call restarts the 5 s wait, so with repeated calls only the last one counts.
		/// </summary>
		public void EndOfLevelReached()
		{
			if(m_RoundIsEnding) return;

			if(m_EndOfLevelCoroutine != null) StopCoroutine(m_EndOfLevelCoroutine);
			m_EndOfLevelCoroutine = EndOfLevelReachedCR();
			StartCoroutine(m_EndOfLevelCoroutine);			
		}
	} // class FlapPlayerManager
} // namespace Frantics.Flap
