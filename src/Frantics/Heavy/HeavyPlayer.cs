/*
 * Runs one player in the Heavy mode as a small state machine with idle and free-moving states.
 * Awake stores the base acceleration and builds the states. OnPlayerInitialized creates the
 * default stomp and a pair of player-coloured skates, then enters idle. While free-moving, each
 * frame updates the run animation speed, the jump cooldown and the action button, and each physics
 * step applies the wheel rotation. ApplyCurrentBoosts rebuilds stomp, skates, acceleration and
 * goal keeper from the player's owned boosts. The connected ball is frozen and stopped together
 * with the player.
 */
using DG.Tweening;
using Frantics;
using Frantics.Boosts;
using Frantics.PlayerComponents;
using GalvoNor;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Frantics.Heavy
{
    using Frantics.UIClient;

	[RequireComponent(typeof(Rigidbody))]
	public class HeavyPlayer : ServerPlayer, IHeavySceneContextInjector
	{
		private FSMState m_IdleState;
		private FSMState m_FreeMovingState;
		private FSMState m_InPitState;

		public HeavyPlayerZone PlayerZone
		{
			get
			{
				return this.m_PlayerZone;
			}

			set
			{
				this.m_PlayerZone = value;
			}
		}

		public HeavySceneContext HeavySceneContext { get; set; }
		
		/// <summary>
		/// In WHEEL mode the controller's listener is switched off and facing comes from
		/// SetWheelRotation on every physics step. In GYRO mode UpdateRotation leaves the rotation
		/// alone.
		/// </summary>
		private enum MovementMode
		{
			GYRO = 0, 
			WHEEL
		}
		
		[SerializeField, Header("Movement")]
		private MovementMode m_MovementMode;
		
		/// <summary>
		/// Baseline acceleration, captured once in Awake. ApplyCurrentBoosts restores it before
		/// reapplying boosts, so a SpeedSkates value does not outlive the boost.
		/// </summary>
		private float m_StartAccelVal;
		
		[SerializeField, Header("Stomp")]
		private Transform m_StompEffectParent;
		
		private HeavyStomp m_Stomp;
		
		/// <summary>
		/// When set, the action button stays disabled whether or not the stomp is ready.
		/// </summary>
		private bool m_StompBlockedByTutorial = false;
		
		[SerializeField, Header("Skates")]
		private Skates m_StandardSkates;
		
		/// <summary>
		/// Per-player copies of m_StandardSkates. Stomp and speed boosts destroy them.
		/// </summary>
		private Skates m_CurrentSkates;

		[Serializable]
		public class Skates
		{
			public AvatarItemAttacher Left;
			public AvatarItemAttacher Right;
		}
		
		private Quaternion m_WheelRotation = Quaternion.identity;
		
		[SerializeField]
		private float m_DrivingAnimationSpeedMultiplier = 1f;

		private HeavyBall m_Ball;

		public enum EPlayerState
		{
			IDLE = 3, 
			FREE_MOVING
		}

		/// <summary>
		/// Set by an air blow trap whose force points within 45° of up. Cleared on touching the
		/// ground, which plays the landing trigger.
		/// </summary>
		private bool m_BlownInAir;
		
		private bool m_JumpInAir;
		/// <summary>
		/// While m_JumpInAir is set, this counts down each free-moving frame and clears the flag at
		/// zero. Reset also clears the flag.
		/// </summary>
		private float m_JumpCooldownTimeLeft;

		private HeavyPlayerZone m_PlayerZone;

		protected override void Awake()
		{
			base.Awake();
			
			this.Inject(cachedGameObject);

			// Kept as the baseline that ApplyCurrentBoosts returns to.
			m_StartAccelVal = m_PlayerMovementController.Acceleration;

			m_IdleState = CreateState(EPlayerState.IDLE, OnIdleUpdate, OnIdleEnter, OnIdleExit);
			m_FreeMovingState = CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
			// Rotation is applied in the physics step only while free-moving.
			m_FreeMovingState.onFixedUpdateState += OnFreeMovingFixedUpdate;
		}
		
		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();
			
			// Default stomp. A PowerStomp or LargeStomp boost replaces it.
			m_Stomp = CreateStomp(((HeavyServerSpecificAssets) SceneContext.ServerSpecificAssets).DefaultStompPrefab);
			
			m_CurrentSkates = new Skates();
			m_CurrentSkates.Left = Instantiate(m_StandardSkates.Left);
			AttachItem(m_CurrentSkates.Left);
			var playerColoredRenderer = m_CurrentSkates.Left.GetComponent<Avatars.PlayerColoredRenderer>();
			playerColoredRenderer.SetPlayer(this.PlayerData);
			
			m_CurrentSkates.Right = Instantiate(m_StandardSkates.Right);
			AttachItem(m_CurrentSkates.Right);
			playerColoredRenderer = m_CurrentSkates.Right.GetComponent<Avatars.PlayerColoredRenderer>();
			playerColoredRenderer.SetPlayer(this.PlayerData);
			
			// Idle entry makes the rigidbody kinematic and the controller inactive until the state
			// changes.
			ChangeState(EPlayerState.IDLE);
		}

		protected override void UpdateAimingArrow()
		{
			if (CurrentState == (Enum)EPlayerState.FREE_MOVING)
			{
				// Converts the last input into a yaw angle. For input (1,0), atan2 gives 0°, minus
				// 90 is -90, so the arrow gets yaw 90. For input (0,1) it gets 0. The arrow force
				// is the input's magnitude.
				var rotation = Mathf.Atan2(m_PlayerMovementController.LastInputDirection.y, m_PlayerMovementController.LastInputDirection.x) * Mathf.Rad2Deg - 90;
				ArrowIndicator.SetManualRotationAndForce(Quaternion.Euler(0, -rotation, 0), m_PlayerMovementController.LastInputDirection.magnitude);
				// Gyro display is turned off while the device is upside down.
				ArrowIndicator.SetGyroState(!m_PlayerMovementController.IsDeviceUpsideDown);
			}
			else
			{
				ArrowIndicator.SetManualRotationAndForce(Quaternion.identity, 0);
				ArrowIndicator.SetGyroState(true);
			}
		}
		
		public override void EnableMovement()
		{
			base.EnableMovement();
			// The base call enables the controller. Outside free-moving it is switched off again
			// so the player cannot move.
			if (CurrentState != (Enum)EPlayerState.FREE_MOVING)
			{
				m_PlayerMovementController.SetActive(false);
			}
		}

		private HeavyStomp CreateStomp(HeavyStomp glovePrefab)
		{
			m_Stomp = Instantiate(glovePrefab, m_StompEffectParent);
			m_Stomp.cachedTransform.localPosition = Vector3.zero;
			m_Stomp.cachedTransform.localRotation = Quaternion.identity;
			m_Stomp.Initialize(this,
							  HeavyRules.Instance.StompForce,
								HeavyRules.Instance.StompCooldownTime,
								HeavyRules.Instance.StompRange,
								HeavyRules.Instance.StompUpwardsFactor,
								HeavyRules.Instance.StompDelay,
								HeavyRules.Instance.StompAffectsPlayers);
			return m_Stomp;
		}

		public void SetWheelRotation(Vector3 eulerRot)
		{
			// Only the z component is used, turned into the opposite yaw: z = 30 gives a rotation
			// of -30° about y.
			m_WheelRotation = Quaternion.Inverse(Quaternion.Euler(0, eulerRot.z, 0));
		}
		
		public void SetConnectedBall(HeavyBall ball)
		{
			m_Ball = ball;
		}

		public HeavyBall GetConnectedBall()
		{
			return m_Ball;
		}
		
		private void OnIdleEnter(FSMState fromState)
		{
			m_PlayerMovementController.SetActive(false);
			cachedRigidbody.isKinematic = true;
			
			AvatarView.SetParameter("MovementSpeed", 0f);
			AvatarView.TriggerAnimation("Idle");
		}

		private void OnIdleUpdate()
		{
		}

		private void OnIdleExit(FSMState toState)
		{
			m_PlayerMovementController.SetActive(true);
			// In WHEEL mode the controller's listener stays off because facing comes from
			// SetWheelRotation.
			if (m_MovementMode == MovementMode.WHEEL)
			{
				m_PlayerMovementController.SetListenerActive(false);
			}
			
			cachedRigidbody.isKinematic = false;

			// Zeroing the velocities stops any leftover motion from being carried in once physics
			// resumes.
			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;
		}

		private void OnFreeMovingEnter(FSMState fromState)
		{
			ClientState.ActionButtonInteractable = true;
			EnableMovement();
			if (m_MovementMode == MovementMode.WHEEL)
			{
				m_PlayerMovementController.SetListenerActive(false);
			}
			
			AvatarView.TriggerAnimation("Run");
			AvatarView.SetParameter("MovementSpeed", 0f);
		}
		

		private void OnFreeMovingUpdate()
		{
			if (m_JumpInAir)
			{
				m_JumpCooldownTimeLeft -= Time.deltaTime;
				if (m_JumpCooldownTimeLeft <= 0f)
				{
					m_JumpInAir = false;
				}
			}

			var currentVelocity = cachedRigidbody.velocity;
			var currentRigidbodySpeed = currentVelocity.magnitude;

			// Rigidbody speed scaled for the animator: 4 units/s with a multiplier of 1.5 gives 6.
			AvatarView.SetParameter("MovementSpeed", currentRigidbodySpeed * m_DrivingAnimationSpeedMultiplier);
			
			// The tutorial block overrides stomp readiness on every frame.
			if (m_StompBlockedByTutorial)
			{
				ClientState.ActionButtonInteractable = false;
			}
			else
			{
				ClientState.ActionButtonInteractable = m_Stomp.CanStomp();
			}
		}

		public void BlockStompInTutorial(bool enable)
		{
			m_StompBlockedByTutorial = enable;
		}

		private void OnFreeMovingFixedUpdate()
		{
			UpdateRotation();
		}

		private void OnFreeMovingExit(FSMState toState)
		{
		}
		
		public override void Reset()
		{
			base.Reset();
			// Entering idle makes the body kinematic. The velocities are also zeroed so nothing
			// carries into the next round.
			ChangeState(m_IdleState);
			
			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;
			m_JumpInAir = false;

			ShowScoreHearts(false);
		}

		/// <summary>
		/// Switches to free-moving, whose idle exit clears kinematic, then makes both player and
		/// ball kinematic. This needs a connected ball. UnfreezePlayer releases both.
		/// </summary>
		public void FreezePlayer()
		{
			ChangeState(EPlayerState.FREE_MOVING);

			cachedRigidbody.isKinematic = true;
			m_Ball.cachedRigidbody.isKinematic = true;
		}
		
		public void UnfreezePlayer()
		{
			cachedRigidbody.isKinematic = false;
			m_Ball.cachedRigidbody.isKinematic = false;
		}

		public void BlownByAirBlowTrap(Vector3 appliedForce)
		{
			// Only forces mostly upward count. Force (0,10,5) is about 26.6° from up and launches
			// the player. Force (10,0,0) is 90° from up and is ignored.
			if ( Vector3.Angle(appliedForce.normalized, Vector3.up) < 45 )
			{
				//player is getting blown into the air
				AvatarView.SetParameter("MovementSpeed", 0f);
				SetAnimationTrigger("In_Air");
				m_BlownInAir = true;
			}
		}

		public void DisableThisAndAllConnected()
		{
			if (m_Ball != null)
			{
				m_Ball.cachedGameObject.SetActive(false);
			}

			cachedGameObject.SetActive(false);
		}

		public override void ApplyCurrentBoosts(bool consume = true)
		{
			// Goal keeper and acceleration go back to defaults, so only boosts still owned take
			// effect.
			m_PlayerZone.SetGoalKeeperEnabled(false);
			m_PlayerMovementController.Acceleration = m_StartAccelVal;
			
			RemoveAllBoosts(false);
			
			// Boosts apply in list order. If both PowerStomp and LargeStomp are owned, the later
			// one's stomp prefab wins, because each replaces the previous stomp. Both stomp boosts
			// and SpeedSkates destroy the skates. Every boost other than Undefined also spawns its
			// visual item. The owned list is emptied afterwards.
			foreach (BoostType boost in PlayerData.OwnBoosts)
			{
				switch (boost)
				{
					case BoostType.PowerStomp:
						if (m_Stomp != null)
						{
							Destroy(m_Stomp.cachedGameObject);
						}
						
						m_Stomp = CreateStomp(((HeavyServerSpecificAssets) SceneContext.ServerSpecificAssets).PowerStompPrefab);
						
						if (m_CurrentSkates.Left != null)
						{
							Destroy(m_CurrentSkates.Left.cachedGameObject);
						}
						
						if (m_CurrentSkates.Right != null)
						{
							Destroy(m_CurrentSkates.Right.cachedGameObject);
						}
						
						break;
					case BoostType.GoalKeeper:
						m_PlayerZone.SetGoalKeeperEnabled(true);
						break;
					case BoostType.SpeedSkates:
						m_PlayerMovementController.Acceleration = HeavyRules.Instance.BoostedPlayerSpeed;
						
						if (m_CurrentSkates.Left != null)
						{
							Destroy(m_CurrentSkates.Left.cachedGameObject);
						}
						
						if (m_CurrentSkates.Right != null)
						{
							Destroy(m_CurrentSkates.Right.cachedGameObject);
						}
						
						break;
					case BoostType.LargeStomp:
						if (m_Stomp != null)
						{
							Destroy(m_Stomp.cachedGameObject);
						}
						
						m_Stomp = CreateStomp(((HeavyServerSpecificAssets) SceneContext.ServerSpecificAssets).LongRangeStompPrefab);
						
						if (m_CurrentSkates.Left != null)
						{
							Destroy(m_CurrentSkates.Left.cachedGameObject);
						}
						
						if (m_CurrentSkates.Right != null)
						{
							Destroy(m_CurrentSkates.Right.cachedGameObject);
						}
						
						break;
					case BoostType.Undefined:
					default:
						break;
				}

				if (boost != BoostType.Undefined)
				{
					var boostGo = Instantiate(BoostItemFactory.Instance.GetBoostPrefab(boost), transform);
					AttachBoost(boostGo.GetComponent<BoostItem>());
				}
			}
			
			PlayerData.ClearBoosts();
		}

		public void NotifyRoundEnded()
		{
			// Stops the ball and holds it in place for the end of the round.
			if (m_Ball != null)
			{
				m_Ball.cachedRigidbody.velocity = Vector3.zero;
				m_Ball.cachedRigidbody.angularVelocity = Vector3.zero;
				m_Ball.cachedRigidbody.isKinematic = true;
			}

			PlayerZone.HideHearts();
			
			ChangeState(EPlayerState.IDLE);
		}
		
		public void Stomp()
		{
			// Stomping needs three things: the rule enabled, the stomp ready, and GameplayGround
			// within 0.5 units straight below. The mask is the single bit for that layer.
			if (HeavyRules.Instance.EnableStomping && m_Stomp.CanStomp() && Physics.Raycast(cachedTransform.position, Vector3.down, 0.5f, (1 << LayerMask.NameToLayer("GameplayGround"))))
			{
				AvatarView.TriggerAnimation("StompJump");
				ClientState.ActionButtonInteractable = false;
				m_Stomp.Stomp();
				
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID);
			}
		}

		private void UpdateRotation()
		{
			switch (m_MovementMode)
			{
				case MovementMode.WHEEL:
					// GYRO has no case here, so its rotation is left to physics and the
					// controller.
					cachedTransform.localRotation = m_WheelRotation;
					break;
			}
			
		}
		
		private void OnCollisionEnter(Collision collision)
		{
			// Landing on gameplay ground ends the blown-in-air animation only if the player was
			// launched.
			if (collision.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
			{
				if (m_BlownInAir)
				{
					SetAnimationTrigger("In_Air_End");
				}

				m_BlownInAir = false;
			}

			var otherPlayer = collision.collider.GetComponent<HeavyPlayer>();
			if (otherPlayer != null)
			{
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID);
				// Impulse along the direction from the other player to this one, scaled by
				// AdditionalBounceForce, so the two bounce apart.
				var forceDir = (otherPlayer.transform.position - cachedTransform.position).normalized;
				cachedRigidbody.AddForce(- forceDir * HeavyRules.Instance.AdditionalBounceForce, ForceMode.Impulse);
				ParticleHelper.PlayParticleSystem(HeavyRules.Instance.PlayerToPlayerCollisionEffect,
															 cachedTransform.position,
															 Vector3.up,
															 0.5f);
			}
		}

		public void ApplyDoubleScore()
		{
			// Doubling works by raising a second gain event for the points already earned this
			// round. A round score of 3 adds another 3. Zero or negative scores raise nothing.
			if (HasTypeOfBoost(BoostType.DoubleScore))
			{
				var points = PlayerData.GetPersistantPointsForRound(this.HeavySceneContext.GameState.CurrentRound);
					
				if (points>0)
					KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent{PlayerIndex = PlayerID, Addition = points, RoundNumber=this.HeavySceneContext.GameState.CurrentRound});
			}
		}

		public void ShowScoreHearts(bool show)
		{
			if (AvatarWidget != null)
			{
				// Hearts shown equal the round's points, or 0 when hidden. The count is also
				// copied into PlayerData.NumberOfLives.
				var numHearts = show ? PlayerData.GetPersistantPointsForRound(this.HeavySceneContext.GameState.CurrentRound) : 0;
				
				AvatarWidget.NumberOfLives = numHearts;
				if (!show)
				{
					AvatarWidget.ResetHearts();
				}
				AvatarWidget.ShowLives = show;
				AvatarWidget.VisualizeHearts(false);

				PlayerData.NumberOfLives = numHearts;
			}
		}

		public HeavyClientState ClientState
		{
			// The cast holds because CreateSyncState supplies a HeavyClientState.
			get { return (HeavyClientState)BaseClientState; }
		}
		
		public override BaseClientState CreateSyncState()
		{
			return new HeavyClientState();
		}
	}
}
