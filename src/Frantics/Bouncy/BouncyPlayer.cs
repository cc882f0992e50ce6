using Frantics.Boosts;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Bouncy
{
	/// <summary>
	/// Server-side player of the bouncy arena. The player rides a ball that bounces back up each
	/// time it meets the ground; the gyro steers it (PlayerMovementController) and the action button
	/// drops it straight down, hitting and stunning whoever is below. Spikes, obstacles, dynamite
	/// and the arena's edges deflate it (Kill), after which its grabber claw takes it away.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class BouncyPlayer : ServerPlayer, IBouncySceneContextInjector
	{
		#region Types
		public enum EPlayerState
		{
			IDLE = 3,
			FREE_MOVING,
			DEFLATED
		}
		#endregion

		#region Editor Interface
		[SerializeField, Header("Ball")]
		private Animator m_BallAnimator;
		[SerializeField]
		private Renderer m_BallRenderer;

		[SerializeField, Header("Bounce")]
		private float m_MinimumBounceSpeed = 6.5f;
		[SerializeField]
		private float m_MaximumBounceSpeed = 13f;
		/// <summary>
		/// Seconds after a bounce during which a drop is refused, so one press can't cancel the
		/// rebound at once.
		/// </summary>
		[SerializeField]
		private float m_UpwardsDropLockDuration = 0.15f;
		[SerializeField]
		private float m_GroundBounceSoundCooldown = 0.1f;

		[SerializeField, Header("Drop")]
		private float m_DropSpeed = 33f;
		/// <summary>
		/// A dropping ball hits players within this angle of straight down.
		/// </summary>
		[SerializeField]
		private float m_DropHitMaxAngle = 45f;
		[SerializeField]
		private float m_DropHitForce = 10f;
		[SerializeField]
		private float m_StunDuration = 2f;
		#endregion

		#region Private Variables
		private bool m_IsDropping;
		private bool m_DropRequested;
		private float m_DropLockedUntil;
		private float m_StunnedUntil;
		private float m_GroundBounceSoundTime;
		private bool m_HasTriggeredHittingGround;
		private bool m_IsFrozen;
		/// <summary>
		/// The velocity at the start of the last physics step, before contacts changed it; a bounce
		/// reflects it.
		/// </summary>
		private Vector3 m_LastVelocity;
		#endregion

		#region Properties
		public BouncySceneContext BouncySceneContext { get; set; }

		public BouncyClientState ClientState
		{
			get { return (BouncyClientState)BaseClientState; }
		}

		public bool IsInFreeMovingState
		{
			get { return IsInState(EPlayerState.FREE_MOVING); }
		}

		private bool IsStunned
		{
			get { return Time.time < m_StunnedUntil; }
		}
		#endregion

		#region Lifecycle
		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			CreateState(EPlayerState.IDLE, null, OnIdleEnter, null);
			CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
			CreateState(EPlayerState.DEFLATED, null, OnDeflatedEnter, null);

			KNEvents.Instance.AddListener<BouncyButtonDownMessageEvent>(OnButtonDownMessage);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<BouncyButtonDownMessageEvent>(OnButtonDownMessage);
		}

		public override BaseClientState CreateSyncState()
		{
			return new BouncyClientState();
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();
			ChangeState(EPlayerState.IDLE);
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			m_LastVelocity = cachedRigidbody.velocity;

			if (!IsInFreeMovingState)
			{
				return;
			}

			if (m_DropRequested && Time.time > m_DropLockedUntil)
			{
				m_DropRequested = false;
				SetDropping(true);
			}

			// While dropping, any horizontal movement is overwritten every step with a straight fall.
			if (m_IsDropping)
			{
				cachedRigidbody.velocity = new Vector3(0f, -m_DropSpeed, 0f);
			}
			SetAnimationParameter("BOUNCY_YVelocity", cachedRigidbody.velocity.y / m_MaximumBounceSpeed);
		}

		public override void Reset()
		{
			base.Reset();
			ChangeState(EPlayerState.IDLE);

			m_StunnedUntil = 0f;
			m_DropRequested = false;
			SetDropping(false);
			m_BallAnimator.gameObject.SetActive(true);
			var assets = (BouncyServerSpecificAssets)SceneContext.ServerSpecificAssets;
			if (assets.BallMaterials.Count > 0)
			{
				m_BallRenderer.sharedMaterial = assets.BallMaterials.Random();
			}
			SetAnimationParameter("BOUNCY_YVelocity", 0f);
		}
		#endregion

		#region States
		private void OnIdleEnter(FSMState fromState)
		{
			DisableMovement();
			ClientState.ActionButtonInteractable = false;
			SetAnimationTrigger("BOUNCY_Idle");
		}

		private void OnFreeMovingEnter(FSMState fromState)
		{
			EnableMovement();
			cachedRigidbody.velocity = Vector3.zero;
			m_CameraTrackedObject.TrackMe();
			ClientState.ActionButtonInteractable = true;
		}

		private void OnFreeMovingUpdate()
		{
			// The stun wears off by itself; steering comes back with it.
			if (!IsStunned && !m_IsFrozen && !m_PlayerMovementController.Active)
			{
				m_PlayerMovementController.SetActive(true);
			}
		}

		private void OnFreeMovingExit(FSMState toState)
		{
			m_DropRequested = false;
			SetDropping(false);
		}

		private void OnDeflatedEnter(FSMState fromState)
		{
			IsAlive = false;
			Died();

			DisableMovement();
			m_BallAnimator.SetTrigger("Deflate");
			SetAnimationTrigger("BOUNCY_Stunned");
			AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_BALL_POP);
			AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_BALL_DEFLATES);
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, AvatarInfo.AvatarID);
			m_CameraTrackedObject.UntrackMe();

			// A deflated player sabotages the others from the phone while sabotages are allowed.
			bool sabotage = SceneContext.GameRules.SabotagesEnabled && !ClientState.SabotagesDisabled
				&& ClientState.AlivePlayerGUIDs != null && ClientState.AlivePlayerGUIDs.Length > 0;
			ClientState.UIState = sabotage ? UIClientStates.SABOTAGE_TIMER : UIClientStates.DEAD;
			ClientState.SabotageCooldown = FranticsSettings.FlowConfig.SabotageFirstCooldown;

			var playerManager = (BouncyPlayerManager)BouncySceneContext.PlayerManager;
			playerManager.PlayerDied();
			playerManager.ActivateGrabberClaw(this);
		}
		#endregion

		#region Actions
		/// <summary>
		/// Deflates the ball; only a free-moving player can be deflated.
		/// </summary>
		public void Kill()
		{
			if (IsInFreeMovingState)
			{
				ChangeState(EPlayerState.DEFLATED);
			}
		}

		private void OnButtonDownMessage(BouncyButtonDownMessageEvent e)
		{
			if (e.PlayerGuid != Guid || !IsInFreeMovingState || !ClientState.ActionButtonInteractable || IsStunned || m_IsFrozen)
			{
				return;
			}

			// Right after a bounce the drop is refused, or kept for when the lock ends if the rules
			// drop by themselves.
			if (Time.time > m_DropLockedUntil)
			{
				SetDropping(true);
			}
			else if (BouncyRules.Instance.PlayerAutoDrop)
			{
				m_DropRequested = true;
			}
		}

		private void SetDropping(bool dropping)
		{
			if (dropping && !m_IsDropping)
			{
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_GREATJUMP, AvatarInfo.AvatarID, false);
				SetAnimationTrigger("BOUNCY_Drop");
			}
			m_IsDropping = dropping;
		}

		/// <summary>
		/// Called by the ball's ground trigger when ground is just below: the landing animation
		/// plays once per descent.
		/// </summary>
		public void NearbyGroundDetected()
		{
			if (!IsInFreeMovingState || cachedRigidbody.velocity.y >= 0f || m_HasTriggeredHittingGround)
			{
				return;
			}
			SetAnimationTrigger("BOUNCY_HittingGround");
			m_HasTriggeredHittingGround = true;

			if (Mathf.Abs(cachedRigidbody.velocity.y) > BouncyRules.Instance.MinYVelocityForGroundAnimation)
			{
				m_BallAnimator.SetTrigger("HittingGround");
			}
		}

		private void Stun(Vector3 push)
		{
			m_StunnedUntil = Time.time + m_StunDuration;
			SetDropping(false);
			m_PlayerMovementController.SetActive(false);
			cachedRigidbody.AddForce(push, ForceMode.VelocityChange);
			SetAnimationTrigger("BOUNCY_Stunned");
			AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_STUNNED);
			StartBlinking(m_StunDuration);
		}
		#endregion

		#region Contacts
		private void OnCollisionEnter(Collision collision)
		{
			if (collision.collider.CompareTag("HurtOrKillPlayer"))
			{
				Kill();
				return;
			}

			BouncyPlayer other = collision.collider.GetComponentInParent<BouncyPlayer>();
			if (other != null)
			{
				OnCollisionWithOtherPlayer(other);
				return;
			}

			if (IsInFreeMovingState && collision.contacts.Length > 0 && collision.contacts[0].normal.y > 0.5f)
			{
				BounceAtGround();
			}
		}

		private void OnCollisionWithOtherPlayer(BouncyPlayer other)
		{
			AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_BOUNCE_PLAYER);
			if (!m_IsDropping || !other.IsInFreeMovingState)
			{
				return;
			}

			// Only a player below the dropping ball is hit; the push is sideways, away from it.
			Vector3 heading = (other.cachedTransform.position - cachedTransform.position).normalized;
			if (Vector3.Angle(heading, Vector3.down) < m_DropHitMaxAngle)
			{
				Vector3 push = new Vector3(heading.x, 0f, heading.z);
				if (push == Vector3.zero)
				{
					push = Random.insideUnitSphere;
					push.y = 0f;
				}
				other.Stun(push.normalized * m_DropHitForce);
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT);
				AddToEnemyStat(other.Guid, 1f);
			}
		}

		/// <summary>
		/// The ball leaves the ground upwards at the speed it came down with, kept between the
		/// minimum and maximum bounce speeds; its horizontal speed is kept.
		/// </summary>
		private void BounceAtGround()
		{
			float impactSpeed = -m_LastVelocity.y;
			if (Time.time > m_GroundBounceSoundTime && impactSpeed > m_MinimumBounceSpeed * 0.5f)
			{
				m_GroundBounceSoundTime = Time.time + m_GroundBounceSoundCooldown;
				AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_BOUNCE_GROUND);
			}

			float bounceSpeed = Mathf.Clamp(impactSpeed, m_MinimumBounceSpeed, m_MaximumBounceSpeed);
			Vector3 horizontal = m_IsDropping ? Vector3.zero : new Vector3(m_LastVelocity.x, 0f, m_LastVelocity.z);
			cachedRigidbody.velocity = horizontal + Vector3.up * bounceSpeed;

			m_DropLockedUntil = Time.time + m_UpwardsDropLockDuration;
			SetDropping(false);
			m_HasTriggeredHittingGround = false;
		}
		#endregion

		#region Boosts
		/// <summary>
		/// Picking up the dynamite tells the player manager; a heat-seeking target gets its missile;
		/// a frozen ball loses most of its speed and can't be steered until the freeze wears off.
		/// </summary>
		public override void AttachBoost(BoostItem boost, bool resetTimer = true)
		{
			base.AttachBoost(boost, resetTimer);

			switch (boost.ItemType)
			{
				case BoostType.Dynamite:
					((BouncyPlayerManager)BouncySceneContext.PlayerManager).PlayerPickedUpDynamite();
					break;
				case BoostType.HeatSeekingTarget:
					BouncySceneContext.DangerManager.SpawnHeatSeekingMissile(this);
					break;
				case BoostType.Frozen:
					m_IsFrozen = true;
					SetDropping(false);
					Vector3 velocity = cachedRigidbody.velocity * BouncyRules.Instance.FrozenVeloctityMultiplier;
					velocity.y = Mathf.Min(cachedRigidbody.velocity.y, 0f);
					m_PlayerMovementController.SetActive(false);
					cachedRigidbody.velocity = velocity;
					break;
			}
		}

		public override void RemoveBoost(BoostItem boost, bool destroyAfterRemoval = false)
		{
			if (boost != null && boost.ItemType == BoostType.Frozen)
			{
				m_IsFrozen = false;
			}
			base.RemoveBoost(boost, destroyAfterRemoval);
		}

		/// <summary>
		/// The dynamite's fuse has burnt down: it blows up its holder, and the manager may spawn the
		/// next one.
		/// </summary>
		public override void BoostExpired(BoostItem item)
		{
			var dynamite = item as StickyDynamiteBoostItem;
			base.BoostExpired(item);

			if (dynamite != null)
			{
				BouncySceneContext.DynamiteManager.DynamiteExploded(dynamite);
				Kill();
			}
		}
		#endregion
	}
}
