using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Secret
{
	/// <summary>
	/// Host-side flow of the fox's phone call: the walk stops, the fox picks a player and a secret
	/// mission for the next game, that player's phone rings until picked up (or the wait runs out),
	/// the fox talks, the player reads the mission, and the level ends through SecretResultManager.
	/// Nothing is scored here; the mission is judged after the next game (SecretMissionManager).
	/// </summary>
	public class SecretGameState : GameStateBase, ISecretSceneContextInjector
	{
		/// <summary>
		/// Values start at 9, to stay clear of the generic state ids that share the same FSM byte
		/// space.
		/// </summary>
		public enum EGameState : byte
		{
			WaitForPickup = 9,
			CallInProgress,
			CallCompleted,
		}

		public SecretSceneContext SecretSceneContext { get; set; }

		#region Inspector Variables
		[SerializeField, Tooltip("Where the called player walks to, ahead of the others (along +x), to take the call.")]
		private Transform m_CallPosition = null;
		#endregion

		private FSMState m_WaitForPickupState;
		private FSMState m_CallInProgressState;
		private FSMState m_CallCompletedState;

		private string m_ReceiverGuid;

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);

			m_WaitForPickupState = CreateState(EGameState.WaitForPickup, OnUpdateWaitForPickup, null, null);
			m_CallInProgressState = CreateState(EGameState.CallInProgress, null, null, null);
			m_CallCompletedState = CreateCoroutineState(EGameState.CallCompleted, null, OnEnterCallCompleted, null);

			KNEvents.Instance.AddListener<SecretAcceptedCallEvent>(OnAcceptedCall);
			KNEvents.Instance.AddListener<SecretFoxPhoneCallStartedEvent>(OnFoxPhoneCallStarted);
			KNEvents.Instance.AddListener<SecretFoxPhoneCallCompletedEvent>(OnFoxPhoneCallCompleted);
			KNEvents.Instance.AddListener<SecretCallCompleteEvent>(OnCallComplete);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			KNEvents.Instance.RemoveListener<SecretAcceptedCallEvent>(OnAcceptedCall);
			KNEvents.Instance.RemoveListener<SecretFoxPhoneCallStartedEvent>(OnFoxPhoneCallStarted);
			KNEvents.Instance.RemoveListener<SecretFoxPhoneCallCompletedEvent>(OnFoxPhoneCallCompleted);
			KNEvents.Instance.RemoveListener<SecretCallCompleteEvent>(OnCallComplete);
		}

		/// <summary>
		/// A phone that joins or comes back while its player is being called rings again; every
		/// other phone watches the TV.
		/// </summary>
		public void PlayerConnected(string guid)
		{
			if (guid == m_ReceiverGuid && CurrentState == EGameState.WaitForPickup)
			{
				m_PlayerManager.UpdateClientState(guid, SecretUIClientStates.FOX_CALL);
			}
			else
			{
				m_PlayerManager.UpdateClientState(guid, UIClientStates.LOOK_AT_TV);
			}
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();
			ChangeState(EGenericGameStates.INTRO_TO_GAME);
		}

		protected override IEnumerator LoadStartGameLevel()
		{
			while (m_PlayerManager.Players.Count < 1)
			{
				yield return null;
			}

			// The walk stops while the fox makes the call.
			FlowManager.Instance.SetWalkPaused(true);
			m_PlayerManager.ForEach<SecretPlayer>(p => p.ChangeState(SecretPlayer.EPlayerState.IDLE));

			yield return new WaitForSeconds(((SecretCameraController)m_CameraController).ZoomInOnFoxBeforeCall());
			yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("SECRET_FOX_INTRO"));
		}

		protected override IEnumerator OnGameIntroFinished()
		{
			SecretPlayerManager playerManager = (SecretPlayerManager)m_PlayerManager;
			List<ServerPlayer> players = playerManager.Players;

			// The fox calls one of the players with the fewest crowns, and hands a mission for the
			// next game that fits the players and the game.
			int fewestCrowns = players.Min(p => p.PlayerData.CrownsCount);
			List<ServerPlayer> trailing = players.Where(p => p.PlayerData.CrownsCount == fewestCrowns).ToList();
			SecretPlayer receiver = (SecretPlayer)trailing[Random.Range(0, trailing.Count)];
			m_ReceiverGuid = receiver.Guid;

			string nextLevel = FlowManager.Instance.GetNextNonItermezzoLevel(false).LevelName;
			List<SecretMissionManager.SecretMissionDefinition> missions = SecretSceneContext.SecretRules.GetActiveMissions(players.Count)
				.Where(m => m.Type != SecretMissionManager.SecretMissionTypes.GAME_SPECIFIC || SecretSceneContext.SecretRules.GetSpecificMission(nextLevel) != null)
				.ToList();
			SecretMissionManager.SecretMissionTypes missionType = missions[Random.Range(0, missions.Count)].Type;

			// Making another win or not names another player (the leader is kept from winning);
			// the other missions are about the receiver alone.
			List<ServerPlayer> others = players.Where(p => p != receiver).ToList();
			ServerPlayer target = receiver;
			if (missionType == SecretMissionManager.SecretMissionTypes.MAKE_OTHER_WIN)
			{
				target = others[Random.Range(0, others.Count)];
			}
			else if (missionType == SecretMissionManager.SecretMissionTypes.MAKE_OTHER_NOT_WIN)
			{
				target = others.OrderByDescending(p => p.PlayerData.CrownsCount).First();
			}

			playerManager.SetCurrentMission(receiver.Guid, target.Guid, missionType);
			SecretMissionManager.Instance.AssignMission(receiver.Guid, target.Guid, missionType, nextLevel);

			SecretCameraController camera = (SecretCameraController)m_CameraController;
			camera.SetCaller(receiver.cachedTransform);
			camera.ZoomInOnCaller();

			receiver.SetMoveToTransform(m_CallPosition);
			foreach (SecretPlayer player in others)
			{
				player.ChangeState(SecretPlayer.EPlayerState.CONFUSED);
			}
			SecretSceneContext.SecretServerUI.ShowPhoneIcon(receiver);
			AudioHelper.PlayAudio(AudioList.Sounds.SECRET_RINGING_PHONE);

			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
			m_PlayerManager.UpdateClientState(receiver.Guid, SecretUIClientStates.FOX_CALL);

			ChangeState(m_WaitForPickupState);
			yield return null;
		}

		/// <summary>
		/// Nobody picked up in time: the mission is dropped and the level ends.
		/// </summary>
		private void OnUpdateWaitForPickup()
		{
			if (CurrentStateTime > SecretSceneContext.SecretRules.SecondsToWaitForPhonePickup)
			{
				D.GameLog("Secret: " + m_ReceiverGuid + " did not pick up the fox's call", null);
				SecretMissionManager.Instance.ClearMission();
				m_PlayerManager.UpdateClientState(m_ReceiverGuid, UIClientStates.LOOK_AT_TV);
				ChangeState(m_CallCompletedState);
			}
		}

		private void OnAcceptedCall(SecretAcceptedCallEvent e)
		{
			if (e.PlayerGuid != m_ReceiverGuid || CurrentState != EGameState.WaitForPickup)
			{
				return;
			}

			D.GameLog("Secret: " + e.PlayerGuid + " picked up the fox's call", null);
			AudioHelper.PlayAudio(AudioList.Sounds.SECRET_CONNECT_CALL);
			m_PlayerManager.GetPlayerFromGuid<SecretPlayer>(m_ReceiverGuid).ChangeState(SecretPlayer.EPlayerState.TAKING_CALL);
			ChangeState(m_CallInProgressState);
		}

		/// <summary>
		/// When the important voice plays on the TV, the phone only times the call and the TV speaks
		/// the fox's words.
		/// </summary>
		private void OnFoxPhoneCallStarted(SecretFoxPhoneCallStartedEvent e)
		{
			if (e.PlayerGuid == m_ReceiverGuid && FranticsSettings.FlowConfig.PlayImportantClientVOOnServer)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.SECRET_FOX);
			}
		}

		private void OnFoxPhoneCallCompleted(SecretFoxPhoneCallCompletedEvent e)
		{
			if (e.PlayerGuid != m_ReceiverGuid || CurrentState != EGameState.CallInProgress)
			{
				return;
			}

			AudioHelper.PlayAudio(AudioList.Sounds.SECRET_DISCONNECT_CALL);
			((SecretCameraController)m_CameraController).ZoomInOnFoxAfterCall();
		}

		/// <summary>
		/// The phone reports the mission read (an AI's repeats are ignored).
		/// </summary>
		private void OnCallComplete(SecretCallCompleteEvent e)
		{
			if (e.PlayerGuid != m_ReceiverGuid || CurrentState != EGameState.CallInProgress)
			{
				return;
			}

			D.GameLog("Secret: " + e.PlayerGuid + " read the secret mission", null);
			m_PlayerManager.UpdateClientState(m_ReceiverGuid, UIClientStates.LOOK_AT_TV);
			ChangeState(m_CallCompletedState);
		}

		private IEnumerator OnEnterCallCompleted(FSMState fromState)
		{
			SecretSceneContext.SecretServerUI.HidePhoneIcon();
			m_PlayerManager.ForEach<SecretPlayer>(p => p.ChangeState(SecretPlayer.EPlayerState.IDLE));

			// SecretResultManager ends the level after its time limit, while the fox announces the
			// next game.
			KNEvents.Instance.Raise(new GameplayStartEvent { NumberOfPlayers = m_PlayerManager.PlayerCount });

			yield return new WaitForSeconds(((SecretCameraController)m_CameraController).ZoomInOnFoxAfterCall());
			if (!ServerPrefs.Instance.FastPlay)
			{
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayNextGameVO("SECRET_FOX_OUTRO"));
			}
		}
	}
}
