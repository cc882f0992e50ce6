/*
 * Runs an AI player in the Flap game that behaves like a human client. It steers through an
 * AIGyroMovement and an AISteerGuardArea target, and it taps the action button by raising the same
 * button-down and button-up events. While it is in the action-button state, FixedUpdate keeps a
 * rolling sum of the distance moved. Each gameplay update places a target point relative to the
 * tracked object and turns distance and height into a stress value. Higher stress shortens the
 * wait before the next tap, and a forced stress from ForceStress replaces it until the state is
 * entered again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using GalvoNor.AI;
using Frantics.UIClient;

namespace Frantics.Flap
{
	public class FlapAI : BaseAI, IFlapSceneContextInjector
	{
		public FlapSceneContext FlapSceneContext { get; set; }

		private AIGyroMovement m_GyroMovement;
		private AISteerGuardArea m_SteerGuardArea;

		private float m_NextButtonPressTime;

		[SerializeField]
		private float m_MinButtonPressInterval;

		[SerializeField]
		private float m_MaxButtonPressInterval;

		[SerializeField]
		private float m_BehindStressFactor = 0.2f;

		[SerializeField]
		private float m_AboveCenterStressFactor = 0.2f;
		
		[SerializeField]
		private float m_ReducedMovementStressFactor = 0.3f;

		[SerializeField]
		private float m_PressIntervalStressModifier = 0.9f;

		private FSMState m_ActionButtonState;

		private float m_LastTargetChoiceTimeStamp;
		private Transform m_DummyTarget;

		private float m_ParallelOffsetFromCenterTarget;
		private float m_DivergentOffsetFromCenterTarget;
		/// <summary>
		/// A value of -1 means no override; PrepareNextBurst uses any other value in place of the
		/// computed stress.
		/// </summary>
		private float m_ForcedStress = -1;

		private Vector3 m_LastFramePosition;
		/// <summary>
		/// This is the window length in fixed steps; at Unity's default 0.02 s fixed timestep, 50
		/// steps cover one second.
		/// </summary>
		private const int DistanceHistoryFramesStored = 50;
		private Queue<float> m_DistanceMovedHistory = new Queue<float>();
		/// <summary>
		/// Running total of the distances held in m_DistanceMovedHistory, kept in step as entries
		/// are added and removed.
		/// </summary>
		private float m_DistanceMovedLastSecond;
		
		private FlapPlayer FPlayer
		{
			get
			{
				return (FlapPlayer)Player;
			}
		}

		private FlapLevel CurrentLevel
		{
			get
			{
				return FlapSceneContext.SpecificGameState.GetCurrentLevel();
			}
		}

		private float m_NextThinkTime;

		protected override void InitializeAI()
		{
			base.InitializeAI();

			// Fills FlapSceneContext from the hierarchy, which CurrentLevel needs before any
			// gameplay update runs.
			this.Inject(gameObject);

			m_ActionButtonState = CreateState(UIClientStates.ACTION_BUTTON, OnGameplayStateUpdate, OnGameplayEnter);

			KNEvents.Instance.AddListener<FlapStateUpdateMessageEvent>(OnClientStateUpdated);

			m_DummyTarget = new GameObject("FlapAI DummyTarget").transform;
			
			m_GyroMovement = GetComponent<AIGyroMovement>();
			m_GyroMovement.Initialize(new FlapGyroAxisMessageEvent { Message = new GyroAxisMessage() });
			m_GyroMovement.InvertX = false;

			m_SteerGuardArea = GetComponent<AISteerGuardArea>();
        }

		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			if (CurrentState != UIClientStates.ACTION_BUTTON)
			{
				return;
			}
			
			float currentDistance = Vector3.Distance(transform.position, m_LastFramePosition);
			m_DistanceMovedLastSecond += currentDistance;
			// Each fixed step adds one entry, so a full window holds exactly
			// DistanceHistoryFramesStored distances.
			m_DistanceMovedHistory.Enqueue(currentDistance);

			if(m_DistanceMovedHistory.Count > DistanceHistoryFramesStored)
			{
				// Dropping the oldest entry and subtracting it keeps the sum equal to the window
				// contents.
				float farthestPoint = m_DistanceMovedHistory.Dequeue();
				m_DistanceMovedLastSecond -= farthestPoint;
			}

			m_LastFramePosition = transform.position;
		}

		private void OnClientStateUpdated(FlapStateUpdateMessageEvent e)
		{
			// Unity's overloaded == is true for a destroyed component, so a destroyed AI unhooks
			// itself on the next event.
			if (this == null)
			{
				KNEvents.Instance.RemoveListener<FlapStateUpdateMessageEvent>(OnClientStateUpdated);
				return;
			}

			// State updates are broadcast for every player, so only the one matching this AI's
			// Guid is applied.
			if (Player.Guid != e.PlayerGuid)
			{
				return;
			}

			SetClientState(e.Message);
		}

		private void OnGameplayEnter(FSMState from)
		{
			m_NextButtonPressTime = Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);

			// Resetting the last position and the window stops the gap since the previous round
			// from counting as movement.
			m_LastFramePosition = transform.position;
			m_DistanceMovedHistory.Clear();
			m_DistanceMovedLastSecond = 0f;

			m_ForcedStress = -1;
			
			PrepareNextBurst(0.0f);
		}

		private void OnGameplayStateUpdate()
		{
			// In the tutorial, a random AI target is picked every 3 seconds; otherwise, the
			// offsets are re-rolled after a random 0.25–1.2 s.
			if(FlapSceneContext.TutorialSettings)
			{
				if (Time.time - m_LastTargetChoiceTimeStamp > 3)
				{
					ChooseNewTarget();
				}
			}
			else
			{
				if (Time.time > m_NextThinkTime)
				{
					ChooseNewTarget();
					m_NextThinkTime = Time.time + Random.Range(0.25f, 1.2f);
				}
			}

			// Falls back to +X when the level has no next path target.
			Vector3 targetDirection = Vector3.right;
			if(CurrentLevel.GetNextTargetOnPath())
			{
				targetDirection = (CurrentLevel.GetNextTargetOnPath().position - CurrentLevel.GetTrackingObjectTransform().position).normalized;
			}

			// Rotates the direction 90° in the XY plane, for example (1,0,0) becomes (0,1,0), to
			// give the sideways axis.
			Vector3 perpendicularDirection = new Vector3(-targetDirection.y, targetDirection.x, targetDirection.z);

			if(CurrentLevel.LastRespawnerReached)
			{
				//Roll, don't hog center in endgame
				m_DummyTarget.position = CurrentLevel.GetCameraAttach().cachedTransform.position + Vector3.left * 5f;
			}
			else
			{
				// Places the point 1–12 units ahead along the path and up to 7 units to either
				// side of the tracked object.
				m_DummyTarget.position = CurrentLevel.GetTrackingObjectTransform().position +
				targetDirection * m_ParallelOffsetFromCenterTarget + 
				perpendicularDirection * m_DivergentOffsetFromCenterTarget;	
			}

			float burstFactor = 1.0f;
			float stressFactor = 0.0f;

			// Full 3D distance to the dummy target; each unit adds m_BehindStressFactor to the
			// stress.
			float targetXDistance = Vector3.Distance(transform.position, m_DummyTarget.transform.position);
			stressFactor += (targetXDistance) * m_BehindStressFactor;

			float targetYDistance = transform.position.y - CurrentLevel.GetTrackingObjectTransform().position.y;
			// Being above the tracked object lowers stress, and being below raises it. For
			// example, distance 10 and 5 above, with both factors at 0.2, give 2 - 1 = 1.
			stressFactor -= targetYDistance * m_AboveCenterStressFactor;

			//Reduce stress if moving slowly, so still get on
			if(m_DistanceMovedHistory.Count == DistanceHistoryFramesStored)
			{
				// Once the window is full, slow movement raises the multiplier. Moving 2 units
				// gives (1 - 0.4) × 0.3 = 0.18, so 1.18; moving 5 or more adds nothing.
				burstFactor += Mathf.Clamp01(1 - m_DistanceMovedLastSecond / 5f) * m_ReducedMovementStressFactor;
			}

			if (m_ClientState.ActionButtonInteractable)
			{
				Transform finishPlatform = CurrentLevel.GetFinishPlatform().transform;
				// No taps while within 1 unit horizontally of the finish platform.
				bool validXDistance = Mathf.Abs(transform.position.x - finishPlatform.position.x) > 1;

				if (validXDistance && Time.time > m_NextButtonPressTime)
				{
					PrepareNextBurst(stressFactor * burstFactor);

					// Down followed at once by up makes a single tap.
					KNEvents.Instance.Raise(new FlapButtonDownMessageEvent
					{
						PlayerGuid = this.Player.Guid,
						Message = new ButtonDownMessage
						{
							ButtonId = 1
						}
					});

					KNEvents.Instance.Raise(new FlapButtonUpMessageEvent
					{
						PlayerGuid = this.Player.Guid,
						Message = new ButtonUpMessage
						{
							ButtonId = 1
						}
					});
				}
			}
		}

		private void PrepareNextBurst(float burstFactor)
		{
			//allows director to override and set values

			if (m_ForcedStress != -1)
			{
				burstFactor = m_ForcedStress;
			}

			float randomInterval = Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);
			// Stress 1 with modifier 0.9 cuts the interval to 10%. Negative stress lengthens it,
			// and stress above 1/0.9 makes the factor negative, so the next tap is due at once.
			float pressIntervalFactor = 1 - burstFactor * m_PressIntervalStressModifier;
			m_NextButtonPressTime = (Time.time + randomInterval * pressIntervalFactor);
		}

		private void ChooseNewTarget()
		{
			m_LastTargetChoiceTimeStamp = Time.time;
			if(FlapSceneContext.TutorialSettings)
			{
				if(CurrentLevel != null)
				{
					List<Transform> targetsToChoose = CurrentLevel.GetAllAITargets();
					if(targetsToChoose != null && targetsToChoose.Count > 0)
					{
						// The integer Random.Range excludes its upper bound, so every list index
						// can be picked.
						m_SteerGuardArea.Target = targetsToChoose[Random.Range(0,targetsToChoose.Count)];
					}
				}
			}
			else
			{
				m_ParallelOffsetFromCenterTarget = Random.Range(1f, 12f);
				m_DivergentOffsetFromCenterTarget = Random.Range(-7f, 7f);
				m_SteerGuardArea.Target = m_DummyTarget;
			}
		}

		/// <summary>
		/// The value stays in force until OnGameplayEnter resets it to -1.
		/// </summary>
		public void ForceStress(float stress)
		{
			m_ForcedStress = stress;
		}
	}
}
