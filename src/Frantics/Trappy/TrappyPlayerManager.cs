/*
 * Manages Trappy players on the server: it parents them onto the fields plane, gives each a
 * trap-placement marker, puts them on grid cells when spawning, and runs the end-of-round logic.
 * OnPlayersCreated builds one placer per player in Players order. PlayerDieNotify starts a
 * solo-win countdown when one player is left, and ends the round after a delay when none are left.
 * OnGameTimerFinishedNotify gives the flag holder the round win and points. Scene services come
 * through the Trappy context injected in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.Wrapper;
using Frantics.UI;
using Frantics.UIServer;
using DG.Tweening;
using static ParticleList;
using UnityEngine.Networking;
using GalvoNor;

namespace Frantics.Trappy
{
	public class TrappyPlayerManager : ServerPlayerManager, ITrappySceneContextInjector
	{
		[SerializeField] private TrappyTrapPlacer m_TrapPlacerPrefab;
		[SerializeField] private ParticleSystems m_RespawnParticle = ParticleSystems.PRT_IMP_WHITEPUFF_SMALL;
		/// <summary>
		/// Filled in OnPlayersCreated with one entry per player, so entry i belongs to Players[i];
		/// the playerId arguments below are used directly as indexes into it.
		/// </summary>
		private List<TrappyTrapPlacer> m_TrapPlacers = new List<TrappyTrapPlacer>();

		/// <summary>
		/// Set on the first death outside the tutorial, so the interrupt sound plays only once for
		/// this manager.
		/// </summary>
		private bool m_IsFirstTimeConditionInterrupt;
		private CountdownUI m_Countdown;

		public TrappySceneContext Trappy { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
		}

		protected override void OnPlayersCreated()
		{
			base.OnPlayersCreated();

			// Stored for PlayerDieNotify and the countdown methods, which need it to be set before
			// they run.
			m_Countdown = Trappy.ServerUI.GetCountdown();

			for(int i = 0; i < Players.Count; i++)
			{
				// worldPositionStays false keeps the local transform values, so later
				// localPosition writes are grid coordinates on the plane.
				Players[i].cachedTransform.SetParent(Trappy.FieldsManager.FieldsPlane.transform, false);

				TrappyTrapPlacer trapPlacer = Instantiate<TrappyTrapPlacer>(m_TrapPlacerPrefab, Trappy.FieldsManager.FieldsPlane.transform, false);
				trapPlacer.SetPlayer(Players[i]);
				m_TrapPlacers.Add(trapPlacer);
				// Placers start hidden; ShowTrapPlacer turns them on.
				trapPlacer.gameObject.SetActive(false);
			}
		}

		public TrappyTrapPlacer GetPlacer(int playerID)
		{
			// Creates a fresh hidden placer that is not added to m_TrapPlacers, so the caller owns
			// it.
			TrappyTrapPlacer trapPlacer = Instantiate<TrappyTrapPlacer>(m_TrapPlacerPrefab, Trappy.FieldsManager.FieldsPlane.transform, false);
			trapPlacer.SetPlayer(Players[playerID]);
			trapPlacer.gameObject.SetActive(false);

			return trapPlacer;
		}

		public void HideAllTrapPlacer()
		{
			for(int i = 0; i < Players.Count; i++)
			{
				m_TrapPlacers[i].gameObject.SetActive(false);
			}
		}

		public void ShowTrapPlacer(int playerId, bool show)
		{
			m_TrapPlacers[playerId].gameObject.SetActive(show);
		}

		public void SetPositionTrapPlacer(int playerId, Vector2Int position)
		{
			m_TrapPlacers[playerId].Position = position;
		}

		public override void ResetPlayer(string guid)
		{
			base.ResetPlayer(guid);
		}

		public override void SpawnPlayerToPosition(string guid)
		{
			TrappyPlayer player = (TrappyPlayer)GetPlayerFromGuid(guid);

			// The result is compared with Vector2Int.invalid below; in that case the player stays
			// on its current FieldPosition cell.
			Vector2Int spawnPoint = Trappy.FieldsManager.GetRandFreeSpawnPoint(guid, player.FieldPosition);

			D.CoreLog("SpawnPlayerToPosition - guid: " + guid + ", spawnPoint: " + spawnPoint);

			// Velocities are cleared so physics does not carry the player off the new cell.
			if(player.cachedRigidbody)
			{
				player.cachedRigidbody.velocity = Vector3.zero;
				player.cachedRigidbody.angularVelocity = Vector3.zero;
			}
			if(spawnPoint != Vector2Int.invalid)
			{
				// Adding 0.5 centres the player in the cell: spawn point (3, 5) gives local
				// position (3.5, 0, 5.5).
				Vector3 position = new Vector3(spawnPoint.x + 0.5f, 0, spawnPoint.y + 0.5f);
				player.cachedTransform.localPosition = position;
				player.cachedTransform.forward = Vector3.forward;
			}
			else
			{
				Vector3 position = new Vector3(player.FieldPosition.x + 0.5f, 0, player.FieldPosition.y + 0.5f);
				player.cachedTransform.localPosition = position;
				player.cachedTransform.forward = Vector3.forward;
			}
		}

		public override void ResetPlayers()
		{
			D.GameLog("Reset players");

			base.ResetPlayers();
		}

		public void ResetPlayers(bool respawnParticle)
		{
			D.GameLog("Reset players with particle");

			foreach(var pl in Players)
			{
				// DOKill stops DOTween tweens on each transform before the base reset, so a
				// running tween cannot move a player after the reset.
				pl.cachedTransform.DOKill();
			}

			base.ResetPlayers();

			if(respawnParticle)
			{
				// Particles play 0.6 seconds later, at each player's position at that moment.
				this.StartDelayedAction(() =>
				{
					foreach(var pl in Players)
					{
						ParticleHelper.PlayParticleSystem(m_RespawnParticle, pl.transform.position, pl.transform.up);
					}
				}, 0.6f);
			}
		}

		public void SetAllTrapTypeToPlace(TrappyClientState.TrapType trapType)
		{
			ForAllClientStates<TrappyClientState>(s => s.TrapToPlace = trapType);
		}

		public void PlayerDieNotify()
		{
			if(SceneContext.Config.IsTutorial == false)
			{
				if(!m_IsFirstTimeConditionInterrupt)
				{
					m_IsFirstTimeConditionInterrupt = true;
					AudioHelper.PlayAudio(AudioList.Sounds.TRAPPY_FOX_INTERRUPT);
				}
			}

			// With one survivor, a TimeForSoloWin-second countdown starts, and
			// OnSoloCountdownFinished ends the round when it runs out; with zero survivors the
			// round ends after a delay.
			if(AlivePlayers.Count == 1)
			{
				m_Countdown.ShowCountdownWithSeconds(Trappy.TrappyRules.TimeForSoloWin, CountdownUI.CountdownStyle.CLOCK,
					 "GEN_Timer_Hurry_Up".NapLocalized(), false, OnSoloCountdownFinished);
			}
			else if(AlivePlayers.Count == 0)
			{
				StartCoroutine(StopSoloCountdownDelay());
			}
		}

		public void StopSoloCountdown()
		{
			m_Countdown.StopCountdown();
		}

		private void OnSoloCountdownFinished()
		{
			Trappy.GameState.FinishCurrentRound();
		}

		public IEnumerator StopSoloCountdownDelay()
		{
			yield return new WaitForSeconds(1.5f);

			// The round is finished here only while the countdown object is still active; if it is
			// inactive, both steps are skipped.
			if(m_Countdown.gameObject.activeSelf)
			{
				StopSoloCountdown();
				Trappy.GameState.FinishCurrentRound();
			}
		}

		public void OnGameTimerFinishedNotify()
		{
			StopSoloCountdown();

			// The player holding the flag at timeout wins the round; if nobody holds it, no one is
			// awarded.
			TrappyPlayer player = Trappy.FieldsManager.PlayerWithFlag;
			if(player != null)
			{
				player.ChangeState(ServerPlayer.EGenericPlayerState.WIN_ROUND);
				// Points are raised only when the player is not already among this round's
				// winners, so the same win is not scored twice.
				if(ScoringManager.Instance.GetRoundWiners(SceneContext.GameState.CurrentRound).Contains(player.PlayerData) == false)
				{
					KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
					{
						PlayerIndex = player.PlayerID,
						Addition = TrappyRules.Instance.PointsForBalloon,
						RoundNumber = SceneContext.GameState.CurrentRound
					});
				}
			}
		}

		public override void SwitchPlayersToRoundResult()
		{
			base.SwitchPlayersToRoundResult();
		}
	}
}
