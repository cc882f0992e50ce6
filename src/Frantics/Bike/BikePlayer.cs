using Dreamteck.Splines;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using System.Collections;
using UnityEngine;

namespace Frantics.Bike
{
	/// <summary>
	/// Server-side rider of the bike race. Holding the action button accelerates; the track steers
	/// the bike while it is slow, but the faster it goes the more it keeps its own heading, so a
	/// rider that is too fast in a bend leaves the track and dies. Progress along the track is
	/// counted by BikeTrackManager, which reads and writes the progress values kept here.
	/// The bike is moved kinematically through its rigidbody, on the track's height.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class BikePlayer : ServerPlayer, IBikeSceneContextInjector
	{
		#region Types
		public enum EPlayerState
		{
			IDLE = 3,
			FREE_MOVING,
			DEAD,
			RESULTS
		}
		#endregion

		#region Editor Interface
		/// <summary>
		/// Two riders closer than this bump into each other.
		/// </summary>
		[SerializeField, Header("Bumps")]
		private float m_BumpRadius = 1f;

		[SerializeField, Header("Animation")]
		private float m_DrivingAnimationSpeedMultiplier = 1f;
		#endregion

		#region Private Variables
		private FSMState m_IdleState;
		private FSMState m_FreeMovingState;
		private FSMState m_DeadState;
		private FSMState m_ResultsState;

		private BikeTrailSpawner m_TrailSpawner;

		private bool m_ButtonHeld;
		/// <summary>
		/// How long the button has been held, from 0 (just pressed) to 1 (held longest); read
		/// through the acceleration curve.
		/// </summary>
		private float m_HoldAmount;
		private float m_Speed;
		private float m_Wheelie;

		private bool m_Boosting;
		/// <summary>
		/// Weight of the boost, 1 while on a fast track and fading to 0 over BoostExitDuration
		/// after leaving it.
		/// </summary>
		private float m_BoostWeight;

		private float m_StunTimeLeft;
		private float m_BumpTimeLeft;
		private bool m_Scared;

		/// <summary>
		/// Height of the bike above the track centre when it started moving; kept while riding.
		/// </summary>
		private float m_HeightAboveTrack;

		/// <summary>
		/// Where the last physics step left the bike; a bike found far from it was placed
		/// somewhere else (a respawn) since.
		/// </summary>
		private Vector3 m_LastFixedPosition;

		private Coroutine m_HideCoroutine;
		private bool m_HiddenFromCameras;

		/// <summary>
		/// Speed the AI rider keeps to; picked again each time it starts moving.
		/// </summary>
		private float m_AITargetSpeed;

		private double m_TrackProgress;
		private double m_CurrentProgress;
		private double m_FullProgress;
		private double m_LastTrackPercentage;
		private double m_LastRespawnTrackPercentage;
		private int m_CirclesCompleted;
		private bool m_DiedLastRound;
		#endregion

		#region Properties
		public BikeServerSceneContext BikeSceneContext { get; set; }

		public BikeClientState ClientState
		{
			get { return (BikeClientState)BaseClientState; }
		}

		/// <summary>
		/// Progress within the current lap, kept in 0..1 by the track manager, which counts a lap
		/// each time it passes 1.
		/// </summary>
		public double TrackProgress
		{
			get { return m_TrackProgress; }
			set { m_TrackProgress = value; }
		}

		/// <summary>
		/// Progress made since the round started.
		/// </summary>
		public double CurrentProgress
		{
			get { return m_CurrentProgress; }
			set { m_CurrentProgress = value; }
		}

		/// <summary>
		/// Progress made without dying, over rounds; a full lap (above 1) unlocks a trophy.
		/// </summary>
		public double FullProgress
		{
			get { return m_FullProgress; }
			set { m_FullProgress = value; }
		}

		/// <summary>
		/// The spline percentage the bike was projected on last (the name's spelling is the one
		/// its callers use).
		/// </summary>
		public double LastTrackPerctentage
		{
			get { return m_LastTrackPercentage; }
			set { m_LastTrackPercentage = value; }
		}

		/// <summary>
		/// The track percentage at which the rider was last placed at the start of a round.
		/// </summary>
		public double LastRespawnTrackPercentage
		{
			get { return m_LastRespawnTrackPercentage; }
			set { m_LastRespawnTrackPercentage = value; }
		}

		public int CirclesCompleted
		{
			get { return m_CirclesCompleted; }
			set { m_CirclesCompleted = value; }
		}

		/// <summary>
		/// Set when the rider dies and kept until it rides again, so the next round's start knows
		/// to clear its progress.
		/// </summary>
		public bool DiedLastRound
		{
			get { return m_DiedLastRound; }
			set { m_DiedLastRound = value; }
		}

		public float Speed
		{
			get { return m_Speed; }
		}
		#endregion

		#region Unity Native Functions
		protected override void Awake()
		{
			base.Awake();
			this.Inject(cachedGameObject);

			m_TrailSpawner = GetComponent<BikeTrailSpawner>();

			m_IdleState = CreateState(EPlayerState.IDLE, OnIdleUpdate, OnIdleEnter, OnIdleExit);
			m_FreeMovingState = CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
			// Riding is moved in the physics step, so it does not depend on the frame rate.
			m_FreeMovingState.onFixedUpdateState += OnFreeMovingFixedUpdate;
			m_DeadState = CreateState(EPlayerState.DEAD, null, OnDeadEnter, OnDeadExit);
			m_ResultsState = CreateState(EPlayerState.RESULTS, null, OnResultsEnter, null);
		}
		#endregion

		#region ServerPlayer
		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();
			ChangeState(EPlayerState.IDLE);
		}

		public override BaseClientState CreateSyncState()
		{
			return new BikeClientState();
		}

		/// <summary>
		/// Puts the rider back on its bike, standing still and visible. The progress values and
		/// DiedLastRound are kept: the next round's start reads them.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			if (m_HideCoroutine != null)
			{
				StopCoroutine(m_HideCoroutine);
				m_HideCoroutine = null;
			}
			VisualsRoot.gameObject.SetActive(true);

			m_ButtonHeld = false;
			m_HoldAmount = 0f;
			m_Speed = 0f;
			m_Wheelie = 0f;
			m_Boosting = false;
			m_BoostWeight = 0f;
			m_StunTimeLeft = 0f;
			m_BumpTimeLeft = 0f;
			m_Scared = false;

			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;

			if (m_HiddenFromCameras)
			{
				m_HiddenFromCameras = false;
				m_CameraTrackedObject.TrackMe();
			}

			ChangeState(m_IdleState);

			if (m_TrailSpawner != null)
			{
				m_TrailSpawner.ResetTrail();
			}
		}
		#endregion

		#region Input
		public void BikeButtonDown()
		{
			m_ButtonHeld = true;
		}

		public void BikeButtonUp()
		{
			m_ButtonHeld = false;
			m_HoldAmount = 0f;
		}
		#endregion

		#region Boost
		/// <summary>
		/// Called by a fast track every physics step while the bike is on it: the boost stays at
		/// full weight until ExitBoost.
		/// </summary>
		public void StartBoost()
		{
			m_Boosting = true;
			m_BoostWeight = 1f;
		}

		/// <summary>
		/// Leaving the fast track: the extra speed fades out over BoostExitDuration.
		/// </summary>
		public void ExitBoost()
		{
			m_Boosting = false;
		}
		#endregion

		#region Death
		/// <summary>
		/// Kills the rider, whatever it is doing; a rider already dead stays as it is.
		/// </summary>
		public void Kill()
		{
			if (CurrentState == EPlayerState.DEAD)
			{
				return;
			}

			ChangeState(m_DeadState);
		}

		private void OnDeadEnter(FSMState fromState)
		{
			m_DiedLastRound = true;
			m_ButtonHeld = false;
			m_Speed = 0f;
			m_Boosting = false;
			m_BoostWeight = 0f;

			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;

			if (m_TrailSpawner != null)
			{
				m_TrailSpawner.Active = false;
			}

			ClientState.ActionButtonInteractable = false;

			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_FALLELIMINATION, AvatarInfo.AvatarID);
			ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF, cachedTransform.position, Vector3.up);

			// IsAlive is cleared first, so Died raises the generic dead event and the alive lists
			// sent to the phones leave this rider out.
			IsAlive = false;
			Died();

			// Raised after the state change: the player manager counts riders in DEAD.
			KNEvents.Instance.Raise(new Bike_PlayerDead() { Player = this });

			m_HideCoroutine = StartCoroutine(HideAfterDelay(BikeRules.Instance.InvisibleDeadDelay));
		}

		private void OnDeadExit(FSMState toState)
		{
			ClientState.ActionButtonInteractable = true;
		}

		/// <summary>
		/// The kill cam keeps the crash in view for a moment; then the rider disappears and the
		/// cameras stop tracking it.
		/// </summary>
		private IEnumerator HideAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);

			VisualsRoot.gameObject.SetActive(false);
			m_CameraTrackedObject.UntrackMe();
			m_HiddenFromCameras = true;
			m_HideCoroutine = null;
		}
		#endregion

		#region States
		private void OnIdleEnter(FSMState fromState)
		{
			m_Speed = 0f;
			m_Wheelie = 0f;
			cachedRigidbody.isKinematic = true;
			cachedRigidbody.velocity = Vector3.zero;

			AvatarView.SetParameter("MovementSpeed", 0f);
			AvatarView.SetParameter("Wheelie", 0f);
			AvatarView.TriggerAnimation("Idle");
		}

		private void OnIdleUpdate()
		{
		}

		private void OnIdleExit(FSMState toState)
		{
		}

		private void OnFreeMovingEnter(FSMState fromState)
		{
			// The next round's start reads this before the rider moves again, so it is cleared only
			// here.
			m_DiedLastRound = false;
			m_Speed = 0f;
			m_HoldAmount = 0f;
			cachedRigidbody.isKinematic = true;

			SplineResult centre = BikeSceneContext.TrackManager.EvaluateSpline(m_LastTrackPercentage);
			m_HeightAboveTrack = cachedTransform.position.y - centre.position.y;
			m_LastFixedPosition = cachedTransform.position;

			if (m_TrailSpawner != null)
			{
				m_TrailSpawner.Active = true;
			}

			BikeRules rules = BikeRules.Instance;
			// Each AI rider keeps to its own share of the speed range above AIMinSpeed.
			m_AITargetSpeed = rules.AIMinSpeed + UnityEngine.Random.Range(0f, rules.AIRangeLimit) * Mathf.Max(0f, rules.MaxSpeed - rules.AIMinSpeed);

			AvatarView.TriggerAnimation("Run");
		}

		private void OnFreeMovingUpdate()
		{
			if (PlayerData.IsControlledByAI)
			{
				UpdateAIButton();
			}

			AvatarView.SetParameter("MovementSpeed", m_Speed * m_DrivingAnimationSpeedMultiplier);
			AvatarView.SetParameter("Wheelie", m_Wheelie);
		}

		private void OnFreeMovingExit(FSMState toState)
		{
			m_ButtonHeld = false;
			m_HoldAmount = 0f;
		}

		private void OnResultsEnter(FSMState fromState)
		{
			m_ButtonHeld = false;
			m_Speed = 0f;
			cachedRigidbody.velocity = Vector3.zero;

			if (IsAlive)
			{
				SetAnimationTrigger("Win");
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);
			}
		}
		#endregion

		#region Riding
		private void OnFreeMovingFixedUpdate()
		{
			float dt = Time.fixedDeltaTime;
			BikeRules rules = BikeRules.Instance;
			BikeTrackManager track = BikeSceneContext.TrackManager;

			// A bike placed elsewhere since the last step waits one step, so the track manager
			// projects it on the track again before it is steered or judged off the track.
			Vector3 moved = cachedTransform.position - m_LastFixedPosition;
			m_LastFixedPosition = cachedTransform.position;
			if (moved.magnitude > (m_Speed + rules.BoostSpeedAddition) * dt * 2f + 1f)
			{
				return;
			}

			UpdateSpeed(rules, track, dt);

			// The race camera follows the leader and zooms in over the round (the FOV killer curve):
			// a rider further behind than the kill cam's margin (a lap fraction, narrowing with the
			// field of view) drops out of the picture and is out.
			if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
			{
				float zoom = rules.CameraFOVKiller.Evaluate(SceneContext.GameState.CurrentStateTime) / rules.CameraFOVKiller.Evaluate(0f);
				if (GetLapFractionBehindLeader(track) > rules.CameraDeadOffset * zoom)
				{
					Kill();
					return;
				}
			}

			// Where the track runs here and a little ahead, and how far the bike is from its
			// middle, on the ground plane.
			SplineResult centre = track.EvaluateSpline(m_LastTrackPercentage);
			SplineResult ahead = track.EvaluateSpline(Wrap01(m_LastTrackPercentage + rules.AssistPrecognition));
			Vector3 offset = cachedTransform.position - centre.position;
			offset.y = 0f;
			float distanceFromCentre = offset.magnitude;

			// Off the track: the bike falls.
			if (distanceFromCentre > rules.TrackIgnoreRadius)
			{
				Kill();
				return;
			}

			UpdateScared(rules, distanceFromCentre);

			// Friction slows riders that drift far from the middle.
			if (distanceFromCentre > rules.MinFrictionDistance)
			{
				m_Speed -= m_Speed * rules.FrictionMultiplier * dt;
			}

			// The track's heading, pulled back towards the middle the further the bike is from it.
			Vector3 trackDir = ahead.direction;
			trackDir.y = 0f;
			trackDir.Normalize();
			float halfRoad = Mathf.Max(0.01f, rules.RoadWidth * 0.5f);
			float centreWeight = Mathf.Min(rules.MaxAssistCenter, rules.AssistCenterAffinity.Evaluate(Mathf.Clamp01(distanceFromCentre / halfRoad)));
			Vector3 assistDir = trackDir;
			if (distanceFromCentre > 0.0001f)
			{
				assistDir = (trackDir - offset / distanceFromCentre * centreWeight).normalized;
			}

			// The faster the bike, the more it keeps its own heading (0 = full assist, 1 = forward).
			Vector3 forward = cachedTransform.forward;
			forward.y = 0f;
			forward = forward.sqrMagnitude > 0f ? forward.normalized : trackDir;
			float speedFraction = rules.MaxSpeed > 0f ? Mathf.Clamp01(m_Speed / rules.MaxSpeed) : 0f;
			float forwardWeight = Mathf.Clamp01(rules.AssistWeightCurve.Evaluate(speedFraction));
			Vector3 aimDir = Vector3.Lerp(assistDir, forward, forwardWeight);
			if (aimDir.sqrMagnitude < 0.0001f)
			{
				aimDir = forward;
			}

			Quaternion targetRotation = Quaternion.LookRotation(aimDir.normalized, Vector3.up);
			Quaternion rotation = Quaternion.Slerp(cachedTransform.rotation, targetRotation, Mathf.Clamp01(rules.PlayerRotationLerp * dt));

			// The velocity follows the heading smoothly, so turns drift a little.
			Vector3 heading = rotation * Vector3.forward;
			heading.y = 0f;
			Vector3 velocity = Vector3.Lerp(cachedRigidbody.velocity, heading.normalized * m_Speed, Mathf.Clamp01(rules.PlayerVelocityLerp * dt));
			velocity.y = 0f;
			cachedRigidbody.velocity = velocity;

			Vector3 position = cachedTransform.position + velocity * dt;
			position.y = centre.position.y + m_HeightAboveTrack;

			cachedRigidbody.MoveRotation(rotation);
			cachedRigidbody.MovePosition(position);
			m_LastFixedPosition = position;

			// The front wheel lifts while accelerating and drops back when the button is released.
			float wheelieTarget = m_ButtonHeld && m_StunTimeLeft <= 0f ? 1f : 0f;
			float wheelieRate = wheelieTarget > m_Wheelie ? rules.WheelieUpMultiplier : rules.WheelieDownMultiplier;
			m_Wheelie = Mathf.MoveTowards(m_Wheelie, wheelieTarget, wheelieRate * dt);

			CheckBumps(rules);
		}

		/// <summary>
		/// Accelerates along the acceleration curve while the button is held, otherwise slows down
		/// along the deceleration curve. Riders behind the leader accelerate more and may go
		/// faster, fast tracks add speed, and a stun slows the rider down whatever the button.
		/// </summary>
		private void UpdateSpeed(BikeRules rules, BikeTrackManager track, float dt)
		{
			float behind = GetLapFractionBehindLeader(track);
			float maxSpeed = rules.MaxSpeed + rules.MaxSpeedAidByDistance * behind;

			if (!m_Boosting && m_BoostWeight > 0f)
			{
				m_BoostWeight = rules.BoostExitDuration > 0f ? Mathf.Max(0f, m_BoostWeight - dt / rules.BoostExitDuration) : 0f;
			}
			maxSpeed += rules.BoostSpeedAddition * m_BoostWeight;

			if (SceneContext.Config.IsTutorial && SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.PRACTICE)
			{
				maxSpeed *= rules.TutorialSpeedCoef;
			}

			float speedFraction = rules.MaxSpeed > 0f ? Mathf.Clamp01(m_Speed / rules.MaxSpeed) : 0f;

			if (m_StunTimeLeft > 0f)
			{
				m_StunTimeLeft -= dt;
				m_Speed -= rules.StunDecelecration * rules.MaxAcceleration * dt;
			}
			else if (m_ButtonHeld)
			{
				m_HoldAmount = Mathf.Clamp01(m_HoldAmount + rules.HoldMultiplier * dt);
				float acceleration = rules.AccelerationCurve.Evaluate(m_HoldAmount) * rules.MaxAcceleration;
				acceleration *= rules.AccelerationByDistanceMultiplierCurve.Evaluate(behind);
				m_Speed += acceleration * dt;
			}
			else
			{
				m_Speed -= rules.DeaccelerationCurve.Evaluate(speedFraction) * rules.MaxAcceleration * dt;
			}

			// On a fast track the bike is pushed up to the boosted top speed, button or not.
			if (m_Boosting)
			{
				m_Speed = Mathf.MoveTowards(m_Speed, maxSpeed, rules.MaxAcceleration * dt);
			}

			if (m_BumpTimeLeft > 0f)
			{
				m_BumpTimeLeft -= dt;
			}

			m_Speed = Mathf.Clamp(m_Speed, rules.MinSpeed, Mathf.Max(rules.MinSpeed, maxSpeed));
		}

		/// <summary>
		/// How far this rider is behind the track's leader, as a lap fraction: 0 leading, 1 a full
		/// lap or more behind.
		/// </summary>
		private float GetLapFractionBehindLeader(BikeTrackManager track)
		{
			if (m_CirclesCompleted < track.CirclesCompleted - 1)
			{
				return 1f;
			}

			double behind = track.TrackPercentage - m_LastTrackPercentage;
			if (behind < 0)
			{
				behind++;
			}
			// A rider just past the leader across the lap seam is not a lap behind.
			if (behind > 0.95)
			{
				behind = 0;
			}
			return Mathf.Clamp01((float)behind);
		}

		/// <summary>
		/// The rider screams once when it gets close to the edge of the track, and again only
		/// after it got back towards the middle.
		/// </summary>
		private void UpdateScared(BikeRules rules, float distanceFromCentre)
		{
			bool scared = rules.TrackIgnoreRadius - distanceFromCentre < rules.ScaredDistance;
			if (scared && !m_Scared)
			{
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, AvatarInfo.AvatarID);
			}
			m_Scared = scared;
		}

		/// <summary>
		/// Two riding bikes that touch share their speed, as equal masses would; a hard enough hit
		/// stuns both when the rules say so.
		/// </summary>
		private void CheckBumps(BikeRules rules)
		{
			if (m_BumpTimeLeft > 0f)
			{
				return;
			}

			var players = SceneContext.PlayerManager.Players;
			for (int i = 0; i < players.Count; i++)
			{
				BikePlayer other = players[i] as BikePlayer;
				if (other == null || other == this || other.CurrentState != EPlayerState.FREE_MOVING || other.m_BumpTimeLeft > 0f)
				{
					continue;
				}

				Vector3 between = other.cachedTransform.position - cachedTransform.position;
				between.y = 0f;
				if (between.magnitude > m_BumpRadius)
				{
					continue;
				}

				float impact = (cachedRigidbody.velocity - other.cachedRigidbody.velocity).magnitude;
				float shared = (m_Speed + other.m_Speed) * 0.5f;
				m_Speed = shared;
				other.m_Speed = shared;
				m_BumpTimeLeft = rules.BumpDuration;
				other.m_BumpTimeLeft = rules.BumpDuration;

				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID);

				if (rules.StunByPush && impact > rules.ImpactMagnitudeThreshold)
				{
					Stun(rules.StunDuration);
					other.Stun(rules.StunDuration);
				}
				return;
			}
		}

		private void Stun(float duration)
		{
			m_StunTimeLeft = duration;
			ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_STARS, cachedTransform.position, Vector3.up);
			KNEvents.Instance.Raise(new Bike_PlayerStunned() { Player = this });
		}

		/// <summary>
		/// AI riders hold the button below their target speed and let go above it, as long as the
		/// button is usable.
		/// </summary>
		private void UpdateAIButton()
		{
			bool hold = BaseClientState.ActionButtonInteractable && m_Speed < m_AITargetSpeed;
			if (hold && !m_ButtonHeld)
			{
				BikeButtonDown();
			}
			else if (!hold && m_ButtonHeld)
			{
				BikeButtonUp();
			}
		}

		private static double Wrap01(double percent)
		{
			percent = percent % 1.0;
			return percent < 0 ? percent + 1.0 : percent;
		}
		#endregion
	}
}
