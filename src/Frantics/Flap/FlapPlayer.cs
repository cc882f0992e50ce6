/*
 * Runs one player in the Flap minigame as a state machine with pre-round, landed, flying, dead,
 * eliminated and finished states. Round, button, kill and finish events arrive through KNEvents,
 * and each handler checks that the event belongs to this player before acting. While landed or
 * flying, every frame advances the bottle-rocket countdown, the panic check and the button-hold
 * timing, and FixedUpdate switches between LANDED and FLYING from the ground checker. Death hides
 * the player, shows hearts at the nearest screen edge and turns off input until OnRespawned
 * restores it with a timed invulnerability window. Sabotages map boost types to flags on the
 * flight controller or to the bottle-rocket countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.Flap;
using Frantics.Particles;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.UIServer;
using JetBrains.Annotations;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using UnityEngine;

namespace Frantics.Flap
{
	/// <summary>
	/// RequireComponent guarantees the flight controller that Awake fetches with GetComponent and
	/// that almost every state handler then uses.
	/// </summary>
	[RequireComponent(typeof(PlayerFlapFlightController))]
	public class FlapPlayer : ServerPlayer, IFlapSceneContextInjector
	{
		/// <summary>
		/// Awake registers each value as an FSM state with its callbacks; only LANDED and FLYING
		/// have per-frame update and exit handlers.
		/// </summary>
		public enum EPlayerState
		{
			PREROUND = 3,
			LANDED = 4,
			FLYING = 5,
			DEAD = 6,
			ELIMINATED = 7,
			FINISHED = 8
		}
		#region Exposed members
		[SerializeField] private GameObject m_WarningDisc;
		[SerializeField] private FlapJetpack m_Jetpack;
		[SerializeField] private FlapGroundChecker m_GroundChecker;
		[SerializeField] private Transform m_StunnedParticleParent;

		[Header("Lives")]
		[SerializeField] private UIServerPlayerHearts m_HeartsPrefab;
		#endregion

		#region Private members
		private UIServerPlayerHearts m_Hearts;

		private bool m_IsFirstFlightInRound;
		private bool m_IsPanicking;
		private bool m_ButtonIsHeld;

		/// <summary>
		/// Seconds the button has been held; UpdateAutomatedBurst accumulates it and passes it to
		/// the jetpack every frame. Press, release, death, stun and Reset set it back to zero.
		/// </summary>
		private float m_ButtonHeldDuration;
		/// <summary>
		/// Grows only while the button is held; once it passes AutomatedBurstSoundInterval the
		/// burst sound plays again and this restarts at zero.
		/// </summary>
		private float m_TimeSinceLastBurstSound;
		private float m_LastBurstTimeStamp;
		/// <summary>
		/// Limits the repeated hurt sound while panicking to one per PlayerPanicAudioInterval.
		/// </summary>
		private float m_LastPanicAudioTimeStamp;

		private PlayerFlapFlightController m_PlayerFlightController;
		private IEnumerator m_StunCoroutine;
		private FranticsParticleSystem m_StunnedParticleSystem;
		/// <summary>
		/// Makes Stun play its collision sound at most once per PlayerStunDuration, however many
		/// stuns arrive.
		/// </summary>
		private float m_LastStunSoundTimeStamp;

		private float m_LastAdditiveFlyingAnimationTimeStamp;
		/// <summary>
		/// Time after which OnFlyingUpdate may fire the next random additive flying animation.
		/// </summary>
		private float m_NextAdditiveFlyingAnimationTimeStamp;

		/// <summary>
		/// A value above zero means the rocket is active; CheckForBottleRocket counts it down, and
		/// ClearSabotages zeroes it.
		/// </summary>
		private float m_BottleRocketRemainingSeconds;
		private Vector3 m_BottleRocketDirection;

		private AudioList.Sounds m_JetBurstSound;

		/// <summary>
		/// Replaced by FlapRules.StartingLifes whenever ResetLives runs.
		/// </summary>
		private int m_LivesLeft = 3;
		private Collider m_CachedCollider;

		/// <summary>
		/// Toggled only by the tutorial methods; while false, CheckForPanic leaves the panic flag
		/// as it was.
		/// </summary>
		private bool m_CanPanic = true;
		private bool m_WaitingForRespawn = false;
		private List<GameObject> m_Eggs = new List<GameObject>();

		/// <summary>
		/// Set from the finish event; FlyToGoalPosition uses only its x component.
		/// </summary>
		private Vector3 m_GoalPosition;

		public FlapSceneContext FlapSceneContext { get; set; }

		public int LivesLeft
		{
			get { return m_LivesLeft; }
			// Mirrors every write into PlayerData.NumberOfLives so the player data stays in step,
			// provided PlayerData exists.
			set
			{
				m_LivesLeft = value;
				if (PlayerData != null)
				{
					PlayerData.NumberOfLives = m_LivesLeft;
				}
			}
		}

		public Collider cachedCollider
		{
			// Looks the collider up on first use and reuses it afterwards.
			get
			{
				if (m_CachedCollider == null)
				{
					m_CachedCollider = cachedGameObject.GetComponent<Collider>();
				}
				return m_CachedCollider;
			}
		}

		public bool Grounded
		{
			// Reflects the FSM state, not the ground checker, so it stays true during the 0.2 s
			// grace period that FixedUpdate allows before leaving LANDED.
			get { return IsInState(EPlayerState.LANDED); }
		}

		public bool WaitingForRespawn { get { return m_WaitingForRespawn; } }
		public bool IsBottleRocketApplied => m_BottleRocketRemainingSeconds > 0;
		/// <summary>
		/// Set only while the BeInvulnerable coroutine runs; Stun returns early while it is true.
		/// </summary>
		public bool Invulnerable { get; private set; }
		#endregion

		public override BaseClientState CreateSyncState()
		{
			return new FlapClientState();
		}

		#region Public members
		//Called by server when players respawn
		public void OnRespawned()
		{
			Show();

			ClearSabotages();
			m_ButtonHeldDuration = 0;
			m_WaitingForRespawn = false;
			cachedRigidbody.velocity = Vector3.zero;
			transform.rotation = Quaternion.identity;
			m_PlayerFlightController.SetActive(true);

			if (m_StunnedParticleSystem != null)
			{
				ParticleHelper.StopParticleSystem(m_StunnedParticleSystem);
				m_StunnedParticleSystem = null;
			}

			AudioHelper.PlayAudio(AudioList.Sounds.FLAP_CRACKINGEGG);

			AudioHelper.PlayAudio(AudioList.Sounds.GEN_RESPAWN);
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED, AvatarInfo.AvatarID);

			ChangeState(EPlayerState.LANDED);
			m_Jetpack.SetBurstDuration(0);
			StartCoroutine(BeInvulnerable());
		}

		/// <summary>
		/// The blink length and the wait both use PlayerRespawnInvulnerabilityTime, so the blinking
		/// ends as protection ends. Afterwards the hearts that OnDied showed are hidden and the
		/// alive-player count is refreshed.
		/// </summary>
		private IEnumerator BeInvulnerable()
		{
			AudioClipHandle invincibleHandle = AudioHelper.PlayAudio(AudioList.Sounds.GEN_INVINCIBLE);
			Invulnerable = true;
			StartBlinking(FlapRules.Instance.PlayerRespawnInvulnerabilityTime);
			yield return new WaitForSeconds(FlapRules.Instance.PlayerRespawnInvulnerabilityTime);
			Invulnerable = false;
			invincibleHandle.Release();
			m_Hearts.HideHearts();
			FlapSceneContext.PlayerManager.UpdateAlivePlayers();
		}
		#endregion

		#region Protected members
		protected override void Awake()
		{
			base.Awake();

			// Passes the game object to Inject for this injector type.
			this.Inject(gameObject);

			m_PlayerFlightController = GetComponent<PlayerFlapFlightController>();
			// The warning disc stays hidden until LANDED or FLYING is entered.
			m_WarningDisc.SetActive(false);

			CreateState(EPlayerState.PREROUND, null, OnPreRoundEnter, null);
			CreateState(EPlayerState.LANDED, OnLandedUpdate, OnLandedEnter, OnLandedExit);
			CreateState(EPlayerState.FLYING, OnFlyingUpdate, OnFlyingEnter, OnFlyingExit);
			CreateState(EPlayerState.DEAD, null, OnDeadEnter, null);
			CreateState(EPlayerState.ELIMINATED, null, OnEliminatedEnter, null);
			CreateState(EPlayerState.FINISHED, null, OnFinishEnter, null);

			Invulnerable = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Removes exactly the five listeners added in OnPlayerInitialized.
			KNEvents.Instance.RemoveListener<FlapButtonDownMessageEvent>(OnPlayerButtonDownEvent);
			KNEvents.Instance.RemoveListener<FlapButtonUpMessageEvent>(OnPlayerButtonUpEvent);
			KNEvents.Instance.RemoveListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.RemoveListener<FlapRoundEvent>(OnFlapRoundEvent);
			KNEvents.Instance.RemoveListener<FlapPlayerFinishedLevel>(OnFlapPlayerFinishedLevel);

			// Goes through the property so PlayerData also records zero lives.
			LivesLeft = 0;
			if (m_Hearts != null)
			{
				Destroy(m_Hearts.cachedGameObject);
				m_Hearts = null;
			}
			if (m_StunnedParticleSystem != null)
			{
				ParticleHelper.StopParticleSystem(m_StunnedParticleSystem);
				m_StunnedParticleSystem = null;
			}
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();

			// Listeners are added here rather than in Awake, so events raised before the player is
			// initialized are not handled.
			KNEvents.Instance.AddListener<FlapButtonDownMessageEvent>(OnPlayerButtonDownEvent);
			KNEvents.Instance.AddListener<FlapButtonUpMessageEvent>(OnPlayerButtonUpEvent);
			KNEvents.Instance.AddListener<FlapPlayerKilledEvent>(OnPlayerKilled);
			KNEvents.Instance.AddListener<FlapRoundEvent>(OnFlapRoundEvent);
			KNEvents.Instance.AddListener<FlapPlayerFinishedLevel>(OnFlapPlayerFinishedLevel);

			m_Jetpack.PlayerID = PlayerID;
			// Reparents the jetpack under the spine bone, found by name, so it moves with the
			// animated body.
			m_Jetpack.cachedTransform.parent = cachedTransform.FindRecursive("b_spine_01");
			m_Jetpack.TintWithPlayerColor(PlayerData);

			// The hearts widget needs FlapSceneContext to be set by this point for its canvas
			// parent.
			m_Hearts = Instantiate(m_HeartsPrefab, FlapSceneContext.ServerUI.Canvas.transform);
			m_Hearts.Initialize(VisualsRoot, new Vector2(0, -100), PlayerData.UIColor);
			m_Hearts.HideHearts();
		}

		private void OnFlapRoundEvent(FlapRoundEvent e)
		{
			switch (e.State)
			{
				case (FlapRoundEvent.EState.PreRoundStarted):
				{
					ChangeState(EPlayerState.PREROUND);
					break;
				}
				case (FlapRoundEvent.EState.RoundStarted):
				{
					ChangeState(EPlayerState.LANDED);
					break;
				}
				case (FlapRoundEvent.EState.RoundEnded):
				{
					// A round end goes back to PREROUND, the same as the start of a pre-round.
					ChangeState(EPlayerState.PREROUND);
					break;
				}
			}
		}

		private void OnPlayerButtonDownEvent(FlapButtonDownMessageEvent e)
		{
			// Button messages reach every player; each one compares the index for the sender's
			// GUID with its own PlayerID. Presses are also dropped while the action button is not
			// interactable, for example while dead, stunned or finished.
			if (FlapSceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid) != PlayerID)
				return;
			if (!BaseClientState.ActionButtonInteractable)
				return;

			m_ButtonIsHeld = true;
			m_ButtonHeldDuration = 0f;
			m_TimeSinceLastBurstSound = 0;
			Burst();
		}

		private void OnPlayerButtonUpEvent(FlapButtonUpMessageEvent e)
		{
			if (FlapSceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid) != PlayerID)
				return;
			// A release counts only if a press was accepted; stun and death clear m_ButtonIsHeld,
			// so a later release is ignored.
			if (!BaseClientState.ActionButtonInteractable || !m_ButtonIsHeld)
				return;

			m_ButtonIsHeld = false;
			m_ButtonHeldDuration = 0;
		}

		private void Burst()
		{
			// No burst while the object is inactive, frozen by sabotage, or during the round
			// intro.
			if (!gameObject.activeSelf)
				return;
			if (HasTypeOfBoost(BoostType.Frozen))
				return;
			if (SceneContext.GameState.IsInState(GameStateBase.EGenericGameStates.INTRO_TO_ROUND))
				return;

			AudioHelper.PlayAudio(m_JetBurstSound);
			// Each burst subtracts one frame's deltaTime from the game-specific favorite-value
			// stat.
			AddToStat(PlayerStatisticsType.GAME_SPECIFIC_FAVORITE_VALUE, -Time.deltaTime);
			m_LastBurstTimeStamp = Time.time;
			m_PlayerFlightController.Burst();
			m_Jetpack.Burst(-cachedTransform.up);

			// A burst from the ground plays the take-off trigger; a burst in the air plays the
			// boost trigger.
			if (CurrentState == EPlayerState.LANDED)
			{
				SetAnimationTrigger("Jet start");
			}
			else if (CurrentState == EPlayerState.FLYING)
			{
				SetAnimationTrigger("Boost");
			}
		}

		private void OnPlayerKilled(FlapPlayerKilledEvent e)
		{
			if (e.PlayerGUID != PlayerData.Guid)
				return;
			// An eliminated player stays ELIMINATED and does not go back to DEAD.
			if (IsInState(EPlayerState.ELIMINATED))
				return;

			ChangeState(EPlayerState.DEAD);
		}
		
		private void OnFlapPlayerFinishedLevel(FlapPlayerFinishedLevel e)
		{
			if (e.PlayerGUID != PlayerData.Guid)
				return;
			// Finish events during PREROUND are ignored.
			if (IsInState(EPlayerState.PREROUND))
				return;

			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_ENDGAMECELEBRATION, AvatarInfo.AvatarID);
			m_GoalPosition = e.Position;
			ChangeState(EPlayerState.FINISHED);
		}

		private void OnPreRoundEnter(FSMState fromState)
		{
			D.GameLog($"Enter Pre Round State from {(fromState == null ? "'No State'" : $"{fromState.name}")}");

			Show();
			if (m_Hearts != null)
			{
				m_Hearts.HideHearts();
			}

			StopBlinking();

			m_IsPanicking = false;
			AvatarView.SetParameter("Panicking", m_IsPanicking);

			m_Jetpack.SetBurstDuration(0);

			AvatarView.ResetAnimationTrigger("Idle");
			// Random.value lies between 0 and 1, so each aim animation is picked about half the
			// time.
			if (UnityEngine.Random.value < .5f)
			{
				SetAnimationTrigger("Start aim A");
			}
			else
			{
				SetAnimationTrigger("Start aim B");
			}

			// Turns off the flight controller and makes the body kinematic, so the player stays in
			// place until LANDED re-enables physics.
			DisablePhysicality();
		}

		/// <summary>
		/// Also disables the ground checker, which stops landed and flying changes. The stun
		/// particles are stopped, but the field keeps its reference until OnRespawned clears it.
		/// </summary>
		private void Hide()
		{
			if (m_VisualParent != null)
			{
				m_VisualParent.gameObject.SetActive(false);
			}

			if (m_WarningDisc != null)
			{
				m_WarningDisc.SetActive(false);
			}

			if (m_GroundChecker != null)
			{
				m_GroundChecker.cachedGameObject.SetActive(false);
			}

			if (m_StunnedParticleSystem != null)
			{
				ParticleHelper.StopParticleSystem(m_StunnedParticleSystem);
			}

			cachedCollider.enabled = false;
		}

		/// <summary>
		/// The warning disc is not restored here; the LANDED and FLYING enter handlers turn it on.
		/// </summary>
		private void Show()
		{
			if (m_VisualParent != null)
			{
				m_VisualParent.gameObject.SetActive(true);
			}

			if (m_GroundChecker != null)
			{
				m_GroundChecker.cachedGameObject.SetActive(true);
			}

			if (m_StunnedParticleSystem != null)
			{
				ParticleHelper.StopParticleSystem(m_StunnedParticleSystem);
			}

			cachedCollider.enabled = true;
		}

		private void OnLandedEnter(FSMState fromState)
		{
			// Moving between FLYING and LANDED keeps movement and the action button as they were;
			// any other previous state turns them on.
			if (fromState != EPlayerState.FLYING)
			{
				EnableMovement();
				FlapSceneContext.PlayerManager.UpdateClientState(Guid, UIClientStates.ACTION_BUTTON);
				BaseClientState.ActionButtonInteractable = true;
			}
			// Runs on every entry, including the one after PREROUND, which made the body
			// kinematic.
			EnablePhysicality();
			m_Jetpack.ReactivateEngines();
			m_WarningDisc.SetActive(true);
		}

		private void OnLandedUpdate()
		{
			CheckForBottleRocket();
			CheckForPanic();
			UpdateAutomatedBurst();

			// Pins z to 0 so the player stays on the 2D play plane.
			cachedTransform.position = new Vector3(cachedTransform.position.x, cachedTransform.position.y, 0);
		}

		private void OnLandedExit(FSMState toState)
		{
			m_WarningDisc.SetActive(false);
		}

		private void OnFlyingEnter(FSMState fromState)
		{
			if (fromState != EPlayerState.LANDED)
			{
				EnableMovement();
				BaseClientState.ActionButtonInteractable = true;
			}

			AvatarView.SetParameter("Flying", true);
			m_IsFirstFlightInRound = false;
			m_WarningDisc.SetActive(true);
		}

		private void OnFlyingUpdate()
		{
			CheckForBottleRocket();
			CheckForPanic();
			UpdateAutomatedBurst();

			// Any index from Range is valid because the integer overload excludes its upper bound.
			// With an interval range of 2 to 5 s at time 10, the next animation fires between 12
			// and 15.
			if (!m_IsPanicking && Time.time > m_NextAdditiveFlyingAnimationTimeStamp)
			{
				int randomAnimationTrigger = UnityEngine.Random.Range(0, FlapRules.Instance.AdditiveFlyingAnimationTriggers.Length);
				AvatarView.TriggerAnimation(FlapRules.Instance.AdditiveFlyingAnimationTriggers[randomAnimationTrigger]);
				m_NextAdditiveFlyingAnimationTimeStamp =
					Time.time + UnityEngine.Random.Range(FlapRules.Instance.MinAdditiveFlyingAnimationInterval, FlapRules.Instance.MaxAdditiveFlyingAnimationInterval);
			}

			cachedTransform.position = new Vector3(cachedTransform.position.x, cachedTransform.position.y, 0);
		}

		private void OnFlyingExit(FSMState fromState)
		{
			AvatarView.SetParameter("Flying", false);
			m_WarningDisc.SetActive(false);
		}

		private void OnDeadEnter(FSMState fromState)
		{
			//Prime settings for respawning.
			Died();

			m_IsPanicking = false;
			m_WaitingForRespawn = true;
			AvatarView.SetParameter("Panicking", m_IsPanicking);
			m_Jetpack.SetBurstDuration(0);
			OnDied();
		}

		private void OnEliminatedEnter(FSMState fromState)
		{
			// Unlike DEAD, this also marks the player as not alive and stops any stun.
			IsAlive = false;
			Died();
			if (m_StunCoroutine != null)
			{
				StopCoroutine(m_StunCoroutine);
			}
			m_PlayerFlightController.SetActive(false);

			m_IsPanicking = false;
			AvatarView.SetParameter("Panicking", m_IsPanicking);
			m_Jetpack.SetBurstDuration(0);

			// The dead player gets the plain DEAD screen if sabotages are off in the rules, if no
			// alive-player list exists or it is empty, or if the client state disables sabotages;
			// otherwise the sabotage timer is shown.
			bool disableSab = FlapSceneContext.GameRules.SabotagesEnabled == false;
			disableSab = disableSab || BaseClientState.AlivePlayerGUIDs == null || BaseClientState.AlivePlayerGUIDs.Length == 0;
			disableSab = disableSab || BaseClientState.SabotagesDisabled;

			if (disableSab)
			{
				BaseClientState.UIState = UIClientStates.DEAD;
			}
			else
			{
				BaseClientState.UIState = UIClientStates.SABOTAGE_TIMER;
			}

			// The first sabotage cooldown is set in either case.
			BaseClientState.SabotageCooldown = FranticsSettings.FlowConfig.SabotageFirstCooldown;
			OnDied();
		}

		private void OnFinishEnter(FSMState state)
		{
			if (m_StunCoroutine != null)
			{
				StopCoroutine(m_StunCoroutine);
			}
			m_PlayerFlightController.SetActive(false);

			BaseClientState.ActionButtonInteractable = false;
			// Moves the body to the Default layer; Reset puts it back on GamePlayer.
			cachedRigidbody.gameObject.layer = LayerMask.NameToLayer("Default");
			StartCoroutine(FlyToGoalPosition());
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);

			m_IsPanicking = false;
			AvatarView.SetParameter("Panicking", m_IsPanicking);
			ShowUIHearts(FlapRules.Instance.HeartsUIOffsetEndOfRound);
			ClearSabotages();
			FlapSceneContext.PlayerManager.UpdateAlivePlayers();
		}

		private IEnumerator FlyToGoalPosition()
		{
			// The kinematic body lets the tween move the transform without physics pushing back.
			cachedRigidbody.isKinematic = true;
			cachedRigidbody.velocity = Vector3.zero;
			Vector3 currentPos = cachedTransform.position;

			AvatarView.SetParameter("Flying", true);
			// A jump power of 0 with 0 jumps gives a straight horizontal move to the goal's x,
			// keeping the current y and z, over FlyToGoalTime. The coroutine waits for the tween
			// to finish.
			yield return cachedTransform.DOJump(new Vector3(m_GoalPosition.x, currentPos.y, currentPos.z), 0.0f, 0, FlapRules.Instance.FlyToGoalTime).
				WaitForCompletion();

			cachedRigidbody.isKinematic = false;

			AvatarView.SetParameter("Flying", false);
			m_Jetpack.SetBurstDuration(0);
			m_Jetpack.TurnOffFlames();
			AvatarView.TriggerAnimation("Land");

			BaseClientState.ActionButtonInteractable = false;
			transform.rotation = Quaternion.identity;
		}

		private void CheckForPanic()
		{
			if (!m_CanPanic)
				return;

			bool wasPanicking = m_IsPanicking;

			Camera mainCamera = Camera.main;
			// Viewport coordinates run from 0 to 1 across the camera view. With
			// WarningViewportBuffer.MinX at 0.1, a player at x 0.05 panics.
			Vector3 viewportPoint = mainCamera.WorldToViewportPoint(cachedTransform.position);

			FlapRules.DeathBoxesSettings warningBoxSettings = FlapRules.Instance.GetActiveDeathBoxesSettings(FlapSceneContext.TutorialSettings);
			if (viewportPoint.x < warningBoxSettings.WarningViewportBuffer.MinX || viewportPoint.x > warningBoxSettings.WarningViewportBuffer.MaxX ||
				viewportPoint.y < warningBoxSettings.WarningViewportBuffer.MinY || viewportPoint.y > warningBoxSettings.WarningViewportBuffer.MaxY)
			{
				m_IsPanicking = true;
			}
			else
			{
				m_IsPanicking = false;
			}

			AvatarView.SetParameter("Panicking", m_IsPanicking);
			// Leaving panic plays the celebrate sound. Entering panic plays the hurt sound at
			// once, then again each time PlayerPanicAudioInterval passes.
			if (m_IsPanicking == false && wasPanicking)
			{
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);
			}

			if (m_IsPanicking)
			{
				if (wasPanicking == false || Time.time - m_LastPanicAudioTimeStamp > FlapRules.Instance.PlayerPanicAudioInterval)
				{
					AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID);
					m_LastPanicAudioTimeStamp = Time.time;
				}
			}
		}

		private void CheckForBottleRocket()
		{
			if (m_BottleRocketRemainingSeconds > 0)
			{
				m_BottleRocketRemainingSeconds -= Time.deltaTime;

				// Looks 1 unit ahead along the direction fixed when the rocket was applied. If a
				// blocker-layer hit is found, velocity is simply no longer overwritten, so it is
				// not zeroed.
				bool raycastHit = Physics.Raycast(cachedTransform.position, m_BottleRocketDirection, 1, (int)FlapRules.Instance.BottleRocketBlockerLayer);
				if (!raycastHit)
				{
					cachedRigidbody.velocity = m_BottleRocketDirection * FlapRules.Instance.BottleRocketSpeedBoost;
				}

				// At 60 fps a 3 s rocket lasts about 180 frames. On the last one the time clamps
				// to 0, fireworks play and the flight controller comes back.
				if (m_BottleRocketRemainingSeconds <= 0)
				{
					m_BottleRocketRemainingSeconds = 0;
					ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_OMNI_FIREWORKS_RED, cachedTransform.position, Vector3.up, -1);
					m_PlayerFlightController.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Runs every landed or flying frame, even when the button is not held, so the controller
		/// and jetpack also receive the release. With a 0.25 s interval and 0.1 s frames, the burst
		/// sound repeats on the third held frame, when 0.3 is past 0.25.
		/// </summary>
		private void UpdateAutomatedBurst()
		{
			if (m_ButtonIsHeld)
			{
				m_TimeSinceLastBurstSound += Time.deltaTime;
				if (m_TimeSinceLastBurstSound > FlapRules.Instance.AutomatedBurstSoundInterval)
				{
					AudioHelper.PlayAudio(m_JetBurstSound);
					m_TimeSinceLastBurstSound = 0.0f;
				}
				m_ButtonHeldDuration += Time.deltaTime;
			}
			m_PlayerFlightController.SetContinuousBurstEnabled(m_ButtonIsHeld);
			m_Jetpack.SetBurstDuration(m_ButtonHeldDuration);
		}

		public void DisablePhysicality()
		{
			m_PlayerFlightController.SetActive(false);
			cachedRigidbody.isKinematic = true;
		}

		public void EnablePhysicality()
		{
			// Does not reactivate the flight controller; EnableMovement, respawn and the end of a
			// stun or rocket do that.
			GetComponent<Collider>().enabled = true;
			cachedRigidbody.isKinematic = false;
		}

		public void SetJustBurstSound(AudioList.Sounds sound)
		{
			// The stored sound is used by both the single press in Burst and the repeats while the
			// button is held.
			m_JetBurstSound = sound;
		}

		private void OnDied()
		{
			// Shared by DEAD and ELIMINATED: cancels the stun and drops input before hiding the
			// player.
			FlapSceneContext.PlayerManager.UpdateAlivePlayers();
			if (m_StunCoroutine != null)
			{
				StopCoroutine(m_StunCoroutine);
			}
			m_PlayerFlightController.SetActive(false);
			m_ButtonIsHeld = false;
			m_ButtonHeldDuration = 0;
			BaseClientState.ActionButtonInteractable = false;

			KNEvents.Instance.Raise(new FlapCameraShake {ShakeSettings = FlapRules.Instance.Shake});
			AudioHelper.PlayAudio(FlapRules.Instance.PlayerDeathEnvironmentSound);
			AudioHelper.PlayAvatarAudio(FlapRules.Instance.PlayerDeathAnimalSound, AvatarInfo.AvatarID);

			cachedRigidbody.velocity = Vector3.zero;
			Hide();

			Vector3 upVector = Vector3.up;
			Vector3 viewportPoint = Camera.main.WorldToViewportPoint(cachedTransform.position);
			// The edge is picked from the axis farthest from the viewport centre. At (1.2, 0.6),
			// |0.7| beats |0.1|, so the right edge is used: hearts take the right offset and the
			// effect faces right.
			if (Mathf.Abs(viewportPoint.x - 0.5f) > Mathf.Abs(viewportPoint.y - 0.5f))
			{
				if (viewportPoint.x > 0.5f)
				{
					m_Hearts.ChangeFollowOffset(FlapRules.Instance.HeartsUIOffsetRight);
					upVector = Vector3.right;
				}
				else
				{
					m_Hearts.ChangeFollowOffset(FlapRules.Instance.HeartsUIOffsetLeft);
					upVector = Vector3.left;
				}
			}
			else
			{
				if (viewportPoint.y > 0.5f)
				{
					m_Hearts.ChangeFollowOffset(FlapRules.Instance.HeartsUIOffsetTop);
					upVector = Vector3.down;
				}
				else
				{
					m_Hearts.ChangeFollowOffset(FlapRules.Instance.HeartsUIOffsetBottom);
					upVector = Vector3.up;
				}
			}
			m_Hearts.ShowHearts(LivesLeft);

			// Clamping the point to the view puts the explosion on the screen edge. At (1.2, 0.6)
			// it becomes (1, 0.6) before conversion back to world space, with z at 0.
			viewportPoint.x = Mathf.Clamp01(viewportPoint.x);
			viewportPoint.y = Mathf.Clamp01(viewportPoint.y);
			Vector3 effectPos = Camera.main.ViewportToWorldPoint(viewportPoint);
			effectPos.z = 0;
			ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_EDGEEXPLOSION, effectPos, upVector, duration: 3f);

			ClearSabotages();
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			// Hidden players skip the state changes because Hide disables the visual parent.
			if (m_VisualParent.gameObject.activeInHierarchy)
			{
				AvatarView.SetParameter("VelocityHorizontal", cachedRigidbody.velocity.x);

				if (IsInState(EPlayerState.LANDED))
				{
					// LANDED changes to FLYING only after more than 0.2 s without ground contact,
					// so short losses of contact keep the player landed.
					if (!m_GroundChecker.IsGrounded && Time.time - m_GroundChecker.LastGroundedTimeStamp > 0.2f)
					{
						ChangeState(EPlayerState.FLYING);
					}
				}
				else if (IsInState(EPlayerState.FLYING))
				{
					// The change back to LANDED happens at once, but not while a bottle rocket is
					// active.
					if (!IsBottleRocketApplied && m_GroundChecker.IsGrounded)
					{
						ChangeState(EPlayerState.LANDED);
					}
				}
			}

			cachedRigidbody.position = new Vector3(cachedRigidbody.position.x, cachedRigidbody.position.y, 0);
		}

		/// <summary>
		/// Restores the per-round defaults: ground checker, controls, flags, animations, flames,
		/// hearts, eggs, lives, sabotages and the GamePlayer layer that FINISHED replaced.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			m_GroundChecker.Clear();
			m_IsFirstFlightInRound = true;
			m_PlayerFlightController.InvertControls = false;
			m_IsPanicking = false;
			m_WaitingForRespawn = false;
			m_ButtonIsHeld = false;
			m_ButtonHeldDuration = 0;
			AvatarView.SetParameter("Panicking", m_IsPanicking);
			AvatarView.SetParameter("Flying", false);
			AvatarView.ResetAnimationTrigger("Win");
			AvatarView.TriggerAnimation("Idle");
			m_Jetpack.TurnOnFlames();

			if (m_Hearts != null)
			{
				m_Hearts.HideHearts();
			}

			for (int i = 0; i < m_Eggs.Count; ++i)
			{
				Destroy(m_Eggs[i]);
			}
			m_Eggs.Clear();
			ResetLives();

			ClearSabotages();

			cachedRigidbody.gameObject.layer = LayerMask.NameToLayer("GamePlayer");
		}

		public override void DisableMovement()
		{
			base.DisableMovement();
			D.GameLog("Disable Movement");

			if (m_PlayerFlightController != null)
			{
				m_PlayerFlightController.SetActive(false);
			}
		}

		/// <summary>
		/// The flight controller is active only in FLYING or LANDED; in any other state the body is
		/// also made kinematic.
		/// </summary>
		public override void EnableMovement()
		{
			base.EnableMovement();
			D.GameLog("Enable Movement");

			if (CurrentState != EPlayerState.FLYING && CurrentState != EPlayerState.LANDED)
			{
				cachedRigidbody.isKinematic = true;
				if (m_PlayerFlightController != null)
				{
					m_PlayerFlightController.SetActive(false);
				}
			}
			else
			{
				if (m_PlayerFlightController != null)
				{
					m_PlayerFlightController.SetActive(true);
				}
			}
		}

		public void EnablePanicInTutorial()
		{
			m_CanPanic = true;
		}

		public void DisablePanicInTutorial()
		{
			m_CanPanic = false;
		}

		public void ResetLives()
		{
			// The property write already updates PlayerData; the widget is reset only when one
			// exists.
			LivesLeft = FlapRules.Instance.StartingLifes;
			if (AvatarWidget != null)
			{
				PlayerData.NumberOfLives = LivesLeft;
				AvatarWidget.ResetHearts();
			}
		}

		public void LoseLife()
		{
			// The heart-break sound plays only when a life was left to lose.
			if (LivesLeft > 0)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_BREAKINGHEART);
			}

			// With 1 life the count drops to 0 and the player is eliminated. With 3 lives it drops
			// to 2 and the client shows the respawn UI. A call at 0 clamps back to 0 and
			// eliminates again.
			--LivesLeft;

			if (LivesLeft <= 0)
			{
				LivesLeft = 0;
				ChangeState(EPlayerState.ELIMINATED);
			}
			else
			{
				BaseClientState.UIState = FlapClientState.EClientUIState.RESPAWN_STATE;
			}
		}

		public int GetLivesLeft()
		{
			return m_LivesLeft;
		}

		public void Eliminate()
		{
			ChangeState(EPlayerState.ELIMINATED);
		}

		public void ShowUIHearts()
		{
			if (m_Hearts != null)
			{
				m_Hearts.ShowHearts(GetLivesLeft());
			}
		}

		public void ShowUIHearts(Vector3 offset)
		{
			if (m_Hearts != null)
			{
				m_Hearts.ChangeFollowOffset(offset);
				m_Hearts.ShowHearts(GetLivesLeft());
			}
		}

		public void HideUIHearts()
		{
			if (m_Hearts != null)
			{
				m_Hearts.HideHearts();
			}
		}

		/// <summary>
		/// No stun during a bottle rocket or respawn invulnerability. A new stun restarts the
		/// coroutine, so the full PlayerStunDuration begins again.
		/// </summary>
		public void Stun()
		{
			if (IsBottleRocketApplied)
				return;

			if (Invulnerable)
				return;

			if (Time.time - m_LastStunSoundTimeStamp > FlapRules.Instance.PlayerStunDuration)
			{
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID);
				m_LastStunSoundTimeStamp = Time.time;
			}

			if (m_StunCoroutine != null)
			{
				StopCoroutine(m_StunCoroutine);
			}
			m_StunCoroutine = StunCR();
			StartCoroutine(m_StunCoroutine);
		}

		public void OnCrossedFinishedLine()
		{
			ClearSabotages();
		}
		#endregion

		#region Private methods
		private IEnumerator StunCR()
		{
			if (!IsBottleRocketApplied)
			{
				// The stun particles are created once, attached to the stunned parent, and reused
				// if a stun is already running.
				if (m_StunnedParticleSystem == null)
				{
					m_StunnedParticleSystem = ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_CHESTNUT_STUN, Vector3.zero, Vector3.up,
						-1f, true, m_StunnedParticleParent);
				}

				AvatarView.TriggerAnimation("Stunned");

				AudioHelper.PlayAudio(AudioList.Sounds.FLAP_DIZZY);

				m_PlayerFlightController.SetActive(false);
				m_ButtonIsHeld = false;
				m_ButtonHeldDuration = 0;
				BaseClientState.ActionButtonInteractable = false;

				// If the coroutine is stopped here by death, finishing or a newer stun, the lines
				// below do not run; those paths or the newer stun restore input themselves.
				yield return new WaitForSeconds(FlapRules.Instance.PlayerStunDuration);

				m_PlayerFlightController.SetActive(true);
				BaseClientState.ActionButtonInteractable = true;
				if (m_StunnedParticleSystem != null)
				{
					ParticleHelper.StopParticleSystem(m_StunnedParticleSystem);
				}
				m_StunnedParticleSystem = null;
			}
		}

		public override void ApplySabotage(BoostType boostType)
		{
			StopBlinking();

			// Removing any boost of the same type first keeps one sabotage from stacking on
			// itself.
			RemoveBoostsOfType(boostType);

			base.ApplySabotage(boostType);
			switch (boostType)
			{
				case BoostType.Frozen: ApplyFrozen(); break;
				case BoostType.Moonshine: ApplyMoonshine(); break;
				case BoostType.BottleRocket: ApplyBottleRocket(); break;
				default:
				{
					D.GameError($"No sabotage set up for {boostType.ToString()}");
					break;
				}
			}
		}

		public override void RemoveBoost(BoostItem boost, bool destroyAfterRemoval = false)
		{
			base.RemoveBoost(boost, destroyAfterRemoval);
			switch (boost.ItemType)
			{
				case BoostType.Frozen: RemoveFrozen(); break;
				// Only Frozen and Moonshine are undone here; a bottle rocket ends through its
				// countdown or ClearSabotages.
				case BoostType.Moonshine: m_PlayerFlightController.InvertControls = false; break;
			}
		}

		/// <summary>
		/// ContextMenu lets the sabotage be started from the Unity Inspector.
		/// </summary>
		[ContextMenu("ApplyBottleRocket")]
		[UsedImplicitly]
		private void ApplyBottleRocketSabotage()
		{
			ApplySabotage(BoostType.BottleRocket);
		}

		public void ApplyBottleRocket()
		{
			m_PlayerFlightController.SetActive(false);
			m_BottleRocketRemainingSeconds = FlapRules.Instance.BottleRocketDuration;

			// The direction is taken once, so the rocket flies straight along the player's up
			// vector at the moment it was applied.
			m_BottleRocketDirection = cachedTransform.up;

			// The feedback item is looked up among the children after base.ApplySabotage has run.
			var sabotageFeedback = cachedGameObject.GetComponentInChildren<BottleRocketBoostItem>();
			sabotageFeedback.SetDuration(FlapRules.Instance.BottleRocketDuration);

			AudioHelper.PlayAudio(AudioList.Sounds.ICE_BOTTLE_IGNITE);
		}

		[ContextMenu("ApplyFrozenSabotage")]
		[UsedImplicitly]
		private void AppplyFrozenSabotage()
		{
			ApplySabotage(BoostType.Frozen);
		}

		private void ApplyFrozen()
		{
			m_PlayerFlightController.SetFrozen(true);
		}

		private void RemoveFrozen()
		{
			m_PlayerFlightController.SetFrozen(false);
		}

		[ContextMenu("ApplyMoonshineSabotage")]
		[UsedImplicitly]
		private void ApplyMoonshineSabotage()
		{
			ApplySabotage(BoostType.Moonshine);
		}

		private void ApplyMoonshine()
		{
			m_PlayerFlightController.InvertControls = true;
		}

		protected override void ClearSabotages()
		{
			base.ClearSabotages();

			RemoveAllBoosts(true);

			m_PlayerFlightController.InvertControls = false;
			// Zeroing the time ends a rocket at once, with no fireworks and without reactivating
			// the flight controller.
			m_BottleRocketRemainingSeconds = 0;
		}
		#endregion
	}
}
