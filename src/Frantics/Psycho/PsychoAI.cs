/*
 * Steers a computer-controlled Psycho player toward donuts or other players and presses its action
 * button on a random schedule. While it holds an explosive donut it chases the nearest other
 * player every frame. Otherwise ConsiderBehaviour picks a target and speed from an aggression
 * value and sets when to rethink. State update events for this player go to SetClientState, and
 * entering the gameplay state prepares the first attack and target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;

namespace Frantics.Psycho
{	
	public class PsychoAI : BaseAI, IPsychoSceneContextInjector
	{
		private enum BehaviourState
		{
			NONE,
			DEFENSIVE,
			OFFENSIVE
		}

		public PsychoSceneContext PsychoSceneContext { get; set; }

		private PsychoPlayer PPlayer { get { return (PsychoPlayer)Player; } }

		private AIGyroMovement m_GyroMovement;
		private AISteerToTarget m_SteerToTarget;
		private PsychoDonut m_TargetDonut;
		private float m_NextAttackDistance;
		private float m_AttackCooldownTimer;
		private float m_RethinkTargetTimer;
		
		[SerializeField]
		private float m_DonutsHeldForNeutralAggression;

		[SerializeField]
		private float m_DonutHeldAggressionMultiplier;
		
		[SerializeField]
		private float m_LowAggressionMoreThinkingMultiplier;
		
		[SerializeField]
		private float m_AggressionMinimumSpeed;
		[SerializeField]
		private Vector2 m_ThinkTimeRange, m_AttackDistanceRange, m_AttackIntervalRange, m_AggressionRandomnessRange, m_PreferGroundDonutsAggressionRange, m_AggressionSpeedRandomnessRange;

		/// <summary>
		/// Constructor defaults; serialized values on the component replace them when Unity
		/// deserializes it.
		/// </summary>
		public PsychoAI()
		{
			m_ThinkTimeRange = new Vector2(0.2f, 2.0f);
			m_AttackDistanceRange = new Vector2(1.0f, 3.5f);
			m_AttackIntervalRange = new Vector2(1.5f, 3.0f);
			m_AggressionRandomnessRange = new Vector2(-0.25f, 0.75f);

			m_DonutsHeldForNeutralAggression = 1.0f;
			m_DonutHeldAggressionMultiplier = 0.3f;
			m_PreferGroundDonutsAggressionRange = new Vector2(-0.2f, 0.4f);

			m_LowAggressionMoreThinkingMultiplier = 1.0f;
			m_AggressionSpeedRandomnessRange = new Vector2(0.5f, 1.0f);
			m_AggressionMinimumSpeed = 0.1f;
		}

		protected override void InitializeAI()
		{
			base.InitializeAI();

			this.Inject(this.gameObject);
			CreateState(UIClientStates.ACTION_BUTTON, OnGameplayStateUpdate, OnGameplayEnter);
			
			KNEvents.Instance.AddListener<PsychoStateUpdateMessageEvent>(OnClientStateUpdated);

			m_GyroMovement = GetComponent<AIGyroMovement>();
			m_GyroMovement.Initialize(new PsychoGyroAxisMessageEvent() { Message = new GyroAxisMessage() });
			m_GyroMovement.UpIsZ = true;
		}

		private void OnClientStateUpdated(PsychoStateUpdateMessageEvent e)
		{
			// Unity's == is true for a destroyed component, so a destroyed AI removes its listener
			// the next time the event fires.
			if(this == null)
			{
				KNEvents.Instance.RemoveListener<PsychoStateUpdateMessageEvent>(OnClientStateUpdated);
				return;
			}

			if(Player.Guid != e.PlayerGuid)
			{
				return;
			}
			
			SetClientState(e.Message);
		}

		private void PrepareAttack()
		{
			// Picks how close the target donut must be for the next press and the earliest time
			// for it; with defaults, the next press is 1.5 to 3 seconds away at the soonest.
			m_NextAttackDistance = Random.Range(m_AttackDistanceRange.x, m_AttackDistanceRange.y);
			m_AttackCooldownTimer = Time.time + Random.Range(m_AttackIntervalRange.x, m_AttackIntervalRange.y);
		}

		private void OnGameplayEnter(FSMState from)
		{
			m_SteerToTarget = GetComponent<AISteerToTarget>();
			
			PrepareAttack();
			ConsiderBehaviour();
		}

		private void OnGameplayStateUpdate()
		{
			if(PPlayer.GetExplosiveDonutCount() > 0)
			{
				TargetClosestPlayer();
			}
			else
			{
				if(m_TargetDonut != null)
				{
					// Once the targeted donut is ours, a new target is chosen.
					if (PPlayer.HasDonut(m_TargetDonut))
					{
						ConsiderBehaviour();
					}

					// Raises button 1 as if this player pressed it, then draws a new distance and
					// cooldown.
					if (Vector3.Distance(m_TargetDonut.cachedTransform.position, cachedTransform.position) < m_NextAttackDistance && Time.time > m_AttackCooldownTimer)
					{
						KNEvents.Instance.Raise(new PsychoButtonDownMessageEvent()
						                        {
							                        PlayerGuid = Player.Guid,
													Message = new ButtonDownMessage { ButtonId = 1 }
												});
						PrepareAttack();
					}
				}

				if (Time.time > m_RethinkTargetTimer) // Rethink
				{
					ConsiderBehaviour();
				}
			}
		}

		private void ConsiderBehaviour()
		{
			List<PsychoDonut> donuts = new List<PsychoDonut>(PsychoSceneContext.cachedGameObject.GetComponentsInChildren<PsychoDonut>());
			
			// Aggression falls as held donuts rise: with defaults, 0 donuts gives (1 - 0) × 0.3 =
			// 0.3 and 3 donuts gives -0.6, before a random -0.25 to 0.75 is added and the sum is
			// clamped to -1..1.
			float aggressionValue = (m_DonutsHeldForNeutralAggression - PPlayer.NumDonuts) * m_DonutHeldAggressionMultiplier;
			aggressionValue += Random.Range(m_AggressionRandomnessRange.x, m_AggressionRandomnessRange.y);
			aggressionValue = Mathf.Clamp(aggressionValue, -1.0f, 1.0f);

			// Maps aggression -1..1 to a speed of 0..1, then scales it randomly and clamps it to
			// at least 0.1; for example, aggression 0.4 gives 0.7, and 0.7 × 0.8 = 0.56.
			float movementSpeed = (0.5f + aggressionValue * 0.5f);

			movementSpeed *= Random.Range(m_AggressionSpeedRandomnessRange.x, m_AggressionSpeedRandomnessRange.y);
			movementSpeed = Mathf.Clamp(movementSpeed, m_AggressionMinimumSpeed, 1.0f);
			m_SteerToTarget.Weight = movementSpeed;

			if (donuts.Count > 0)
			{
				// Always prefer ground donuts
				List<PsychoDonut> unOwnedDonuts = donuts.Where(d => d.Player == null).ToList();
				// Ground donuts are chosen when every donut is unowned, or when some are and
				// aggression is below a random threshold (default -0.2 to 0.4); otherwise an owned
				// donut is targeted.
				if(unOwnedDonuts.Count == donuts.Count || (unOwnedDonuts.Count > 0 && aggressionValue < Random.Range(m_PreferGroundDonutsAggressionRange.x, m_PreferGroundDonutsAggressionRange.y)))
				{
					// Target Random Un-owned donut
					m_TargetDonut = unOwnedDonuts[Random.Range(0, unOwnedDonuts.Count)];
					m_SteerToTarget.Target = m_TargetDonut.cachedTransform;
				}
				else
				{
					List<PsychoDonut> ownedDonuts = donuts.Where(d => d.Player != null).ToList();
					m_TargetDonut = ownedDonuts[Random.Range(0, ownedDonuts.Count)];
					m_SteerToTarget.Target = m_TargetDonut.cachedTransform;
				}
			}
			else
			{
				// Target Closest Player
				TargetClosestPlayer();
			}


			float rethinkTimeRandomness = Random.Range(m_ThinkTimeRange.x, m_ThinkTimeRange.y);
			// Low aggression shortens the wait before rethinking: with multiplier 1, aggression
			// -0.5 halves it.
			if(aggressionValue < 0.0f)
			{
				rethinkTimeRandomness *= (1.0f + aggressionValue) * m_LowAggressionMoreThinkingMultiplier;
			}

			m_RethinkTargetTimer = Time.time + rethinkTimeRandomness;
		}

		private void TargetClosestPlayer()
		{
			// Needs at least one other player in the list; it steers at full weight and clears the
			// donut target, which stops the distance-based button press.
			var closest = PsychoSceneContext.PlayerManager.Players
				.Where(p => p != PPlayer)
				.OrderBy(p => Vector3.Distance(p.transform.position, PPlayer.transform.position))
					.FirstOrDefault();

			m_SteerToTarget.Target = closest.cachedTransform;
			m_SteerToTarget.Weight = 1.0f;
			m_TargetDonut = null;
		}
	}
}
