using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Chair
{
	/// <summary>
	/// Server-side player of the chair game: an office chair that its player launches across the
	/// table in turns. On its turn the phone's swipe aims it (the swipe pulls back, so the chair
	/// goes the other way) and launches it; it then rolls and slows down (the friction of its
	/// PlayerMovementController) until it stops, which ends the turn. Any chair that is slow
	/// enough can hop forward with the action button. A chair scores the points of the best goal
	/// zone its goal collider rests in; one that falls off the table dies and is respawned on its
	/// next turn.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class ChairPlayer : ServerPlayer, IChairSceneContextInjector
	{
		#region Types
		public enum EPlayerState
		{
			IDLE = 3,
			WAITING_TO_BE_SPAWNED,
			AIMING,
			ROLLING,
			STOPPED
		}
		#endregion

		#region Editor Interface
		[SerializeField, Header("Scene references")]
		private Collider m_GoalCollider;
		[SerializeField]
		private ChairTrajectory m_Trajectory;
		[SerializeField]
		private ChairUIPlayerTurns m_TurnsLeftIndicatorPrefab;

		[SerializeField, Header("Launch")]
		private float m_MaxLaunchSpeed = 10f;
		/// <summary>
		/// Below this speed a chair counts as standing still.
		/// </summary>
		[SerializeField]
		private float m_StopSpeed = 0.2f;
		/// <summary>
		/// A launched chair must stand still this long before its turn ends.
		/// </summary>
		[SerializeField]
		private float m_StoppedDurationToEndTurn = 0.2f;
		#endregion

		#region Private Variables
		private readonly List<ChairGoalZone> m_GoalZones = new List<ChairGoalZone>();
		private readonly List<ChairPlayer> m_HitPlayers = new List<ChairPlayer>();
		private ChairUIPlayerTurns m_TurnsLeftIndicator;
		private bool m_IsMyTurn;
		private bool m_JumpingEnabled = true;
		private float m_NextJumpTime;
		private float m_StoppedTime;
		/// <summary>
		/// The round and the turn (the game state's ActiveTurn) of this player's last shot.
		/// </summary>
		private int m_LastShotRound = -1;
		private int m_LastShotTurn = -1;
		#endregion

		#region Properties
		public ChairSceneContext ChairSceneContext { get; set; }

		public ChairClientState ClientState
		{
			get { return (ChairClientState)BaseClientState; }
		}

		public Collider GoalCollider
		{
			get { return m_GoalCollider; }
		}

		/// <summary>
		/// The level's turns not played yet, this player's shot in the current turn counted once it
		/// has started.
		/// </summary>
		public int TurnsLeft
		{
			get
			{
				ChairGameState gameState = ChairSceneContext.SpecificGameState;
				bool shotThisTurn = m_LastShotRound == gameState.CurrentRound && m_LastShotTurn == gameState.ActiveTurn;
				return Mathf.Max(gameState.CurrentLevel.NumberOfTurns - gameState.ActiveTurn - (shotThisTurn ? 1 : 0), 0);
			}
		}

		/// <summary>
		/// The points of the best goal zone the chair rests in; none once it has fallen off.
		/// </summary>
		public int CurrentPoints
		{
			get
			{
				int points = 0;
				if (IsAlive && !IsFalling)
				{
					foreach (ChairGoalZone zone in m_GoalZones)
					{
						points = Mathf.Max(points, zone.Points);
					}
				}
				return points;
			}
		}

		public bool IsMoving
		{
			get
			{
				return IsFalling || (!cachedRigidbody.isKinematic && cachedRigidbody.velocity.magnitude > m_StopSpeed);
			}
		}

		public bool IsFalling { get; private set; }

		public bool IsExploding { get; set; }

		public bool JumpingEnabled
		{
			set { m_JumpingEnabled = value; }
		}
		#endregion

		#region Lifecycle
		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			CreateState(EPlayerState.IDLE, null, OnParkedEnter, null);
			CreateState(EPlayerState.WAITING_TO_BE_SPAWNED, null, OnParkedEnter, null);
			CreateState(EPlayerState.AIMING, null, OnAimingEnter, OnAimingExit);
			CreateState(EPlayerState.ROLLING, OnRollingUpdate, OnOnTableEnter, null);
			CreateState(EPlayerState.STOPPED, null, OnOnTableEnter, null);

			KNEvents.Instance.AddListener<ChairLauncherMessageEvent>(OnLauncherMessage);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<ChairLauncherMessageEvent>(OnLauncherMessage);
			if (m_TurnsLeftIndicator != null)
			{
				Destroy(m_TurnsLeftIndicator.gameObject);
			}
		}

		public override BaseClientState CreateSyncState()
		{
			return new ChairClientState();
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();
			SceneContext.PlayerManager.AddListenerForButtonDown(Guid, OnPlayerButtonDown);
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			if (IsAlive && !cachedRigidbody.isKinematic && cachedTransform.position.y < ChairRules.Instance.ChairDeathHeight)
			{
				Die();
			}
		}

		public override void Reset()
		{
			base.Reset();
			ChangeState(EPlayerState.IDLE);
			IsFalling = false;
			IsExploding = false;
			m_IsMyTurn = false;
			m_GoalZones.Clear();
			m_HitPlayers.Clear();
			m_LastShotRound = -1;
		}
		#endregion

		#region States
		/// <summary>
		/// Off the table (before the round, or waiting for a respawn): the chair is held still.
		/// </summary>
		private void OnParkedEnter(FSMState fromState)
		{
			DisableMovement();
			m_Trajectory.Power = 0f;
			SetAnimationTrigger("CHAIR_idle");
		}

		private void OnAimingEnter(FSMState fromState)
		{
			OnOnTableEnter(fromState);
			ResetVelocity();
			ClientState.ActionLauncherInteractable = true;
			ClientState.UIState = UIClientStates.ACTION_LAUNCHER;
		}

		private void OnAimingExit(FSMState toState)
		{
			m_Trajectory.Power = 0f;
			ClientState.ActionLauncherInteractable = false;
		}

		/// <summary>
		/// On the table the body is free, and the movement controller (friction only) slows it down.
		/// </summary>
		private void OnOnTableEnter(FSMState fromState)
		{
			EnableMovement();
		}

		private void OnRollingUpdate()
		{
			if (!m_IsMyTurn)
			{
				return;
			}
			m_StoppedTime = IsMoving ? 0f : m_StoppedTime + Time.deltaTime;
			if (m_StoppedTime >= m_StoppedDurationToEndTurn)
			{
				EndTurn();
			}
		}
		#endregion

		#region Turns
		public void StartTurn()
		{
			m_IsMyTurn = true;
			m_LastShotRound = ChairSceneContext.GameState.CurrentRound;
			m_LastShotTurn = ChairSceneContext.SpecificGameState.ActiveTurn;
			D.GameLog("ChairPlayer.StartTurn - player: " + PlayerID + ", turns left: " + TurnsLeft);
			ChangeState(EPlayerState.AIMING);

			ChairSceneContext.Networking.SendToClient(new ChairNotifyShootingMessage(), Guid);
			string timeoutText = ChairRules.Instance.TurnTimeoutText;
			ChairSceneContext.ServerUI.StartActionTimeout(ChairSceneContext.SpecificPlayerManager.OnTurnTimeoutCompleted,
				string.IsNullOrEmpty(timeoutText) ? null : timeoutText.NapLocalized());
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING, AvatarInfo.AvatarID);

			// The aim camera frames the chair and the bull's eye, focused part of the way between them.
			ChairLevel level = ChairSceneContext.SpecificGameState.CurrentLevel;
			GameObject bullsEye = level.GetBullsEyePoint();
			Transform focus = level.GetCameraFocusPoint().transform;
			focus.position = Vector3.Lerp(cachedTransform.position, bullsEye.transform.position, ChairRules.Instance.AimCameraFocusPointFactor);
			((ChairCameraController)ChairSceneContext.CameraController).SetAimCamera(
				level.GetAimCameraForPosition(cachedTransform.position.x, cachedTransform.position.z),
				new[] { cachedGameObject, bullsEye }, ChairRules.Instance.AimCameraInterpolationTime, focus, ChairRules.Instance.AimCameraInterpolationCurve);
		}

		/// <summary>
		/// Ends this player's turn once its chair has stopped, it fell, or the turn timed out before
		/// the launch. With extra shots on hit, a chair that hit others shoots again.
		/// </summary>
		public void EndTurn()
		{
			if (!m_IsMyTurn)
			{
				return;
			}
			m_IsMyTurn = false;
			D.GameLog("ChairPlayer.EndTurn - player: " + PlayerID + ", at: " + cachedTransform.position + ", points: " + CurrentPoints + ", hits: " + m_HitPlayers.Count);

			ChairSceneContext.ServerUI.CancelActionTimeout();
			if (IsInState(EPlayerState.AIMING) || IsInState(EPlayerState.ROLLING))
			{
				ChangeState(EPlayerState.STOPPED);
			}
			ClientState.UIState = UIClientStates.WAIT_FOR_OTHER_PLAYERS;
			ChairSceneContext.SpecificGameState.CurrentLevel.ActivateMainCamera();

			int hits = ChairRules.Instance.ExtraShotsOnHit ? m_HitPlayers.Count : 0;
			ChairSceneContext.SpecificPlayerManager.PlayerTurnEnded(PlayerID, hits);
			if (hits > 0)
			{
				StartTurn();
			}
		}

		private void OnLauncherMessage(ChairLauncherMessageEvent e)
		{
			if (e.PlayerGuid != Guid || !IsInState(EPlayerState.AIMING))
			{
				return;
			}

			// The swipe is a pull-back: the chair faces, and goes, the other way.
			Vector3 aim = new Vector3(-e.Message.NormalisedSwipe.x, 0f, -e.Message.NormalisedSwipe.y);
			float power = Mathf.Clamp01(aim.magnitude);
			if (aim != Vector3.zero)
			{
				cachedTransform.rotation = Quaternion.LookRotation(aim);
			}
			m_Trajectory.Power = power * m_MaxLaunchSpeed;

			if (e.Message.Launch)
			{
				Launch(cachedTransform.forward * power * m_MaxLaunchSpeed);
			}
		}

		private void Launch(Vector3 velocity)
		{
			D.GameLog("ChairPlayer.Launch - player: " + PlayerID + ", velocity: " + velocity);
			ChairSceneContext.ServerUI.CancelActionTimeout();
			m_StoppedTime = 0f;
			m_HitPlayers.Clear();
			ChangeState(EPlayerState.ROLLING);
			cachedRigidbody.velocity = velocity;

			AudioHelper.PlayAudio(ChairRules.Instance.WheelRollingSoundId);
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID);
			SetAnimationTrigger("CHAIR_driving");
			ClientState.UIState = UIClientStates.ACTION_BUTTON;
			ChairSceneContext.SpecificGameState.CurrentLevel.ActivateMainCamera();
		}

		/// <summary>
		/// A hop forward (with some random turn) for a chair standing on the table that is slow
		/// enough, while its button may be pressed; a spring chair jumps higher and further.
		/// </summary>
		private void OnPlayerButtonDown(byte buttonId)
		{
			if (!m_JumpingEnabled || !ClientState.ActionButtonInteractable || IsFalling || !IsAlive || Time.time < m_NextJumpTime
				|| !(IsInState(EPlayerState.ROLLING) || IsInState(EPlayerState.STOPPED))
				|| !Physics.Raycast(cachedTransform.position + Vector3.up * 0.1f, Vector3.down, 0.3f, LayerMask.GetMask("GameplayGround"), QueryTriggerInteraction.Ignore))
			{
				return;
			}
			Vector3 velocity = cachedRigidbody.velocity;
			velocity.y = 0f;
			if (velocity.magnitude > ChairRules.Instance.MaxSpeedForJump)
			{
				return;
			}

			ChairRules rules = ChairRules.Instance;
			m_NextJumpTime = Time.time + rules.JumpCooldownDuration;
			bool spring = HasTypeOfBoost(BoostType.SpringChair);
			float forward = Random.Range(rules.ForwardJumpForceMin, rules.ForwardJumpForceMax) * (spring ? rules.SpringChairForwardJumpMultiplier : 1f);
			float upward = spring ? Random.Range(rules.SpringChairUpwardJumpForceMin, rules.SpringChairUpwardJumpForceMax)
				: Random.Range(rules.UpwardJumpForceMin, rules.UpwardJumpForceMax);
			Vector3 direction = Quaternion.Euler(0f, Random.Range(-rules.MaxRandomAngleForJump, rules.MaxRandomAngleForJump), 0f) * cachedTransform.forward;

			cachedRigidbody.AddForce(direction * forward + Vector3.up * upward, ForceMode.Impulse);
			cachedRigidbody.angularVelocity = Vector3.up * Random.Range(-rules.MaxRandomAngularVelocity, rules.MaxRandomAngularVelocity) * Mathf.Deg2Rad;
			cachedTransform.rotation = Quaternion.LookRotation(direction);
			SetAnimationTrigger("CHAIR_jumpStart");
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID);
			if (spring)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOING);
			}
		}
		#endregion

		#region Table
		public void AddGoalZone(ChairGoalZone zone)
		{
			if (!m_GoalZones.Contains(zone))
			{
				m_GoalZones.Add(zone);
			}
		}

		public void RemoveGoalZone(ChairGoalZone zone)
		{
			m_GoalZones.Remove(zone);
		}

		/// <summary>
		/// The chair went over the table's edge: it falls, and dies below the death height.
		/// </summary>
		public void TriggerFalling()
		{
			if (IsFalling || !IsAlive)
			{
				return;
			}
			IsFalling = true;
			m_Trajectory.Power = 0f;
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, AvatarInfo.AvatarID);
		}

		private void Die()
		{
			D.GameLog("ChairPlayer.Die - player: " + PlayerID);
			IsFalling = false;
			IsAlive = false;
			Died();
			m_GoalZones.Clear();
			KNEvents.Instance.Raise(new PlayerDied { guid = Guid });
			EndTurn();
		}

		/// <summary>
		/// Back on the table at a spawn point, alive and still.
		/// </summary>
		public void Respawn()
		{
			IsFalling = false;
			IsExploding = false;
			IsAlive = true;
			ChangeState(EPlayerState.STOPPED);
			ResetVelocity();
		}

		public void ResetVelocity()
		{
			if (!cachedRigidbody.isKinematic)
			{
				cachedRigidbody.velocity = Vector3.zero;
				cachedRigidbody.angularVelocity = Vector3.zero;
			}
		}

		public void ResetHitPlayers()
		{
			m_HitPlayers.Clear();
			IsExploding = false;
		}

		private void OnCollisionEnter(Collision collision)
		{
			ChairPlayer other = collision.collider.GetComponent<ChairPlayer>();
			if (other == null || !m_IsMyTurn || !IsInState(EPlayerState.ROLLING) || m_HitPlayers.Contains(other))
			{
				return;
			}
			m_HitPlayers.Add(other);
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT);
			AddToEnemyStat(other.Guid, 1f);
			KNEvents.Instance.Raise(new HitByActivePlayerEvent { PlayerID = other.PlayerID });
			if (ChairRules.Instance.PlayDizzyAnimationOnHit)
			{
				other.SetAnimationTrigger("CHAIR_dizzy");
			}
		}
		#endregion

		#region Turns left indicator
		public void CreateTurnsLeftInidcator()
		{
			if (m_TurnsLeftIndicator == null)
			{
				m_TurnsLeftIndicator = Instantiate(m_TurnsLeftIndicatorPrefab, AvatarWidget.transform);
				m_TurnsLeftIndicator.Player = this;
			}
			m_TurnsLeftIndicator.gameObject.SetActive(false);
		}

		public void ShowTurnsLeftIndicator(bool show)
		{
			if (m_TurnsLeftIndicator != null)
			{
				m_TurnsLeftIndicator.gameObject.SetActive(show);
			}
		}
		#endregion
	}
}
