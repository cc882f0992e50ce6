/// <summary>
/// Bike-specific player manager that handles the specificities of the BikePlayer
/// </summary>
using static D;
using Frantics.Core;
using Frantics.PlayerComponents;
using GalvoNor;
using System.Collections;
using System.Linq;
using Frantics.Sabotages;
using UnityEngine;
using System.Collections.Generic;

namespace Frantics.Bike
{
	/// <summary>
	/// Server-side manager for the bike game. It forwards button events to each player, loads the
	/// track once players exist, watches deaths to schedule the end of a round, places players on
	/// the track when a round starts and awards points to the survivors.
	/// </summary>
	public class BikePlayerManager : ServerPlayerManager, IBikeSceneContextInjector
	{

		/// <summary>
		/// Time at which Update should end the round. float.MaxValue means nothing is scheduled.
		/// OnPlayerDead sets it, and Update and AwardPoints clear it back to float.MaxValue.
		/// </summary>
		private float m_DeadTime = float.MaxValue;

		public BikeServerSceneContext BikeSceneContext { get; set; }

		private int m_RoundBonus = 0;
		/// <summary>
		/// Lets the tutorial timer sound in AwardPoints play only once. Nothing in this class sets
		/// it back to false.
		/// </summary>
		private bool m_SomebodyWonAnyRound = false;
		/// <summary>
		/// Lets the stun sound play only for the first stun outside the tutorial. Nothing in this
		/// class resets it.
		/// </summary>
		private bool m_FirstTimeConditionInterrupt = false;
		private BikeTrackManager m_TrackManager;

		protected override void Awake()
		{
			base.Awake();

			// This has to run before the track manager is read below, because that read goes
			// through the injected BikeSceneContext.
			this.Inject(gameObject);

			KNEvents.Instance.AddListener<BikeGyroAxisMessageEvent>(OnGyroAxisMessage);
			KNEvents.Instance.AddListener<BikeButtonDownMessageEvent>(OnButtonDownMessage);
			KNEvents.Instance.AddListener<BikeButtonUpMessageEvent>(OnButtonUpMessage);
			KNEvents.Instance.AddListener<Bike_PlayerDead>(OnPlayerDead);
			KNEvents.Instance.AddListener<Bike_PlayerStunned>(OnPlayerStunned);
			KNEvents.Instance.AddListener<Bike_RoundReset>(OnRoundReset);

			m_TrackManager = BikeSceneContext.TrackManager;
		}

		/// <summary>
		/// Casts the player to BikePlayer, so every player in this manager has to be a BikePlayer.
		/// The same holds for every handler below.
		/// </summary>
		private void OnButtonDownMessage(BikeButtonDownMessageEvent e)
		{
			GameLog("Bike Player Pressed Down! " + e.PlayerGuid);
			((BikePlayer)GetPlayerFromGuid(e.PlayerGuid)).BikeButtonDown();
		}

		private void OnButtonUpMessage(BikeButtonUpMessageEvent e)
		{
			GameLog("Bike Player Released Up!" + e.PlayerGuid);
			((BikePlayer)GetPlayerFromGuid(e.PlayerGuid)).BikeButtonUp();
		}

		private void OnGyroAxisMessage(BikeGyroAxisMessageEvent e)
		{
		}

		protected override void OnPlayersCreated()
		{
			base.OnPlayersCreated();

			// The tutorial loads track index 0. Every other mode loads index 1.
			int trackIndex = SceneContext.Config.IsTutorial ? 0 : 1;
			m_TrackManager.LoadLevel(trackIndex, Players.Select(p=> { return ((BikePlayer)p); }).ToArray<BikePlayer>());

			// The reset runs after LoadLevel, so each player is reset on the level that was just
			// loaded.
			ResetPlayers();
		}

		/// <summary>
		/// Resets the state of all players
		/// </summary>
		public override void ResetPlayers()
		{
			Players.ToList().ForEach(p => { ResetPlayer(p.Guid); });
			KNEvents.Instance.Raise(new Sabotage_ResetSabotageImages());
			UpdateAlivePlayers();
		}

		protected override void Update()
		{
			base.Update();

			// An expired timer acts only while the game is in ROUND. In any other state it stays
			// expired and is checked again each frame. Setting it back to MaxValue before starting
			// ResetDead makes sure the round-end coroutine starts only once.
			if (Time.time > m_DeadTime)
			{
				if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
				{
					m_DeadTime = float.MaxValue;
					StartCoroutine(ResetDead());
				}
			}
		}

		private void OnPlayerDead(Bike_PlayerDead e)
		{
			List<ServerPlayer> players = this.Players;

			// Despite its name, liveCount counts the players whose state is DEAD.
			int liveCount = 0;

			for (int i = 0; i < players.Count; i++)
			{
				BikePlayer bikePlayer = (BikePlayer)players[i];
				if (bikePlayer.CurrentState == BikePlayer.EPlayerState.DEAD)
				{
					liveCount++;
				}
			}

			// With 4 players: 3 dead leaves one survivor, so the round ends after FirstDeadDelay.
			// 4 dead ends it after 1 second. 2 dead changes nothing. A later death overwrites any
			// earlier schedule.
			if (players.Count - liveCount == 1)
			{
				m_DeadTime = Time.time + BikeRules.Instance.FirstDeadDelay;
			}
			else if (players.Count == liveCount)
			{
				m_DeadTime = Time.time + 1f;
			}

			UpdateAlivePlayers();
		}

		private void OnPlayerStunned(Bike_PlayerStunned e)
		{
			if (!SceneContext.Config.IsTutorial && !m_FirstTimeConditionInterrupt)
			{

				m_FirstTimeConditionInterrupt = true;
				AudioHelper.PlayAudio(AudioList.Sounds.BIKE_FOX_INTERRUPT);
			}
		}

		public void StartPlayers()
		{
			GameLog("Bike: StartPlayers");
			List<ServerPlayer> players = this.Players;

			// Distance from the track start to the current track position, wrapped by +1 when
			// negative. Example: 0.1 − 0.9 = −0.8 becomes 0.2. After the first wrap the value is
			// no longer negative, so the +1 inside the loop is applied at most once.
			double initialOffset = m_TrackManager.TrackPercentage - m_TrackManager.GetTrackStartPosition();
			GameLog("Bike: StartPlayers: TrackInfo\nTrack Circles: "+ m_TrackManager.CirclesCompleted +"\nTrack Percentage: " + m_TrackManager.TrackPercentage + "\nInitial offset: " + initialOffset + "\n");
			for ( int i = 0; i < players.Count; i++ )
			{
				BikePlayer bikePlayer = (BikePlayer)players[ i ];

				string debugStr = "Bike: StartPlayer: " + bikePlayer.PlayerID +
					"\nCirclesCompleted: " + bikePlayer.CirclesCompleted +
					"\nLastRespawnTrackPercentage: " + bikePlayer.LastRespawnTrackPercentage +
					"\nLastTrackPerctentage: " + bikePlayer.LastTrackPerctentage +
					"\nTrack Percentage: " + m_TrackManager.TrackPercentage +
					"\nDied in last round: " + bikePlayer.DiedLastRound + "\n";

				if(initialOffset < 0)
				{
					initialOffset++;
				}
				bikePlayer.TrackProgress = initialOffset;
				bikePlayer.CurrentProgress = 0;

				// A player who died last round restarts full progress at 0. A survivor loses the
				// wrapped gap between their last position and the new track position. Example: 0.6
				// − 0.5 subtracts 0.1, and 0.3 − 0.5 = −0.2 subtracts 0.8.
				if ( bikePlayer.DiedLastRound )
				{
					bikePlayer.FullProgress = 0;
				}
				else
				{
					double respawnOffsetM = (bikePlayer.LastTrackPerctentage - m_TrackManager.TrackPercentage);
					if ( respawnOffsetM < 0 )
					{
						respawnOffsetM++;
					}
					bikePlayer.FullProgress -= respawnOffsetM;
					debugStr += "Respawn Offset: " + respawnOffsetM + "\n";
				}
				
				// These values are synced to the track manager so the next round measures progress
				// from this point.
				bikePlayer.CirclesCompleted = m_TrackManager.CirclesCompleted;
				bikePlayer.LastRespawnTrackPercentage = m_TrackManager.TrackPercentage;
				bikePlayer.LastTrackPerctentage = m_TrackManager.TrackPercentage;

				debugStr += "Track Progress: " + bikePlayer.TrackProgress + "\nFull Progress: " + bikePlayer.FullProgress;
				GameLog(debugStr);

				// The players can only move once they are switched to FREE_MOVING here, after
				// their progress values are set.
				bikePlayer.ChangeState(BikePlayer.EPlayerState.FREE_MOVING);
				
			}
		}

		private void OnRoundReset(Bike_RoundReset e)
		{
			ResetPlayers();
			List<ServerPlayer> players = this.Players;

			for ( int i = 0; i < players.Count; i++ )
			{
				BikePlayer bikePlayer = (BikePlayer)players[ i ];
				// Each player is reset and then set to IDLE. The camera refreshes its tracked
				// objects only after both steps.
				bikePlayer.ChangeState(BikePlayer.EPlayerState.IDLE);
			}

			BikeSceneContext.SpecificCameraController.UpdateTrackedObjects();
		}

		/// <summary>
		/// Each player not in DEAD state raises a points event with its ScoreMultiplier as the
		/// amount. The crowd cheer plays once if anyone scored. Clearing m_DeadTime at the end
		/// stops a pending round-end from firing.
		/// </summary>
		public void AwardPoints()
		{
			List<ServerPlayer> players = this.Players;
			bool somebodyWon = false;

			for ( int i = 0; i < players.Count; i++ )
			{
				BikePlayer bikePlayer = (BikePlayer)players[ i ];
				if ( bikePlayer.CurrentState != BikePlayer.EPlayerState.DEAD )
				{
					GameLog("Player won: " + bikePlayer.AvatarInfo.name);
					somebodyWon = true;
					KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent() {
						PlayerIndex = bikePlayer.PlayerID, RoundNumber = BikeSceneContext.GameState.CurrentRound, Addition = bikePlayer.ScoreMultiplier
					});
				}
			}

			if ( somebodyWon )
			{
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_CROWDCHEER);
			}

			if ( BikeSceneContext.Config.IsTutorial && somebodyWon && !m_SomebodyWonAnyRound && !BikeSceneContext.GameState.IsLastRound )
			{
				m_SomebodyWonAnyRound = true;
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_TIMER);
			}

			m_DeadTime = float.MaxValue;
		}

		/// <summary>
		/// The spawn point is moved to the current track position before the round is finished, and
		/// then every player goes to RESULTS. Because of yield break, everything runs within the
		/// StartCoroutine call.
		/// </summary>
		private IEnumerator ResetDead()
		{
			m_TrackManager.UpdateSpawnPercentage();
			m_TrackManager.UpdateSpawnerPosition(m_TrackManager.TrackPercentage);

			BikeSceneContext.GameState.FinishCurrentRound();

			// Put all players in results state
			List<ServerPlayer> players = this.Players;

			for ( int i = 0; i < players.Count; i++ )
			{
				BikePlayer bikePlayer = (BikePlayer)players[ i ];
				bikePlayer.ChangeState(BikePlayer.EPlayerState.RESULTS);
			}

			yield break;
		}
	}
}
