/*
 * Drives a Chu bot on the server side. Each update while in BUTTON_STATE, it keeps or picks a
 * target, points its steering at that target, and deploys by raising a button-down event. It
 * deploys when it is the last valid player or when its normalised height above ground falls below
 * a threshold drawn from a random strategy. State messages addressed to this player reset the
 * deploy flags, so a deploy can be triggered again. Targets are chosen from living players who
 * have not pulled their chute, preferring those with the most points.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoNor.AI;
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Chu
{
	public class ChuAI : GalvoNor.AI.BaseAI, IChuSceneContextInjector
	{
		[SerializeField, Header("Movement")]
		private ServerPlayer m_Target;

		[SerializeField, Header("Deploy Strategy")]
		private DeployStrategy m_DeployStrategy;
		[SerializeField]
		private Vector2 m_TimeToNextPositionRange;

		public enum DeployStrategy : byte
		{
			CAUTIOUS,
			TACTICAL,
			RISKY
		}

		public ChuServerSceneContext ChuSceneContext { get; set; }

		private AIGyroMovement m_AIGyroMovement;
		private AISteerToTarget m_SteerToTarget;
		private Transform m_SafePoint;

		private float m_DeployHeight;
		private bool m_Deploying;
		private bool m_LastPlayer;

		protected override void InitializeAI()
		{
			base.InitializeAI();
			IChuSceneContextInjectorExtensions.Inject(this, gameObject);

			// Registers OnGameplayStateUpdate as the handler for BUTTON_STATE.
			CreateCoroutineState(ChuClientState.EClientUIState.BUTTON_STATE, OnGameplayStateUpdate);
			GalvoNor.KNEvents.Instance.AddListener<ChuStateUpdateMessageEvent>(OnClientStateUpdated);
			// The steering target for safety is the grandparent transform of this bot.
			m_SafePoint = cachedTransform.parent.parent;
			m_AIGyroMovement = GetComponent<AIGyroMovement>();
			m_AIGyroMovement.Initialize(new ChuGyroAxisMessageEvent() { Message = new GyroAxisMessage() });
			m_SteerToTarget = GetComponent<AISteerToTarget>();
			if (m_SteerToTarget != null)
			{
				// Only set when an AISteerToTarget component exists on the same object.
				m_SteerToTarget.TimeToNextPosition = GetRandomTimeToNextPosition();
			}
			ChooseDeployStrategy();
		}

		private void OnClientStateUpdated(ChuStateUpdateMessageEvent e)
		{
			// Unity's overloaded equality treats a destroyed component as null, so a bot that was
			// destroyed removes its listener on the next event.
			if (this == null)
			{
				GalvoNor.KNEvents.Instance.RemoveListener<ChuStateUpdateMessageEvent>(OnClientStateUpdated);
				return;
			}

			if (Player.Guid != e.PlayerGuid)
			{
				return;
			}

			// Clearing both flags lets StartDeployChu fire again after the server confirms a state
			// for this player.
			m_Deploying = false;
			m_LastPlayer = false;
			SetClientState(e.Message);
		}

		private void OnGameplayStateUpdate()
		{
			ChooseTarget();
			// ChooseTarget just above sets m_LastPlayer when no other valid player remains, so a
			// lone survivor deploys in the same update.
			if (!m_Deploying && m_LastPlayer)
			{
				StartDeployChu();
			}

			if (m_SteerToTarget != null)
			{
				m_SteerToTarget.Target = (m_Target != null) ? m_Target.cachedTransform : null;
			}

			// Example: with m_DeployHeight 0.12, the bot deploys once NormalisedHeightFromGround
			// drops to 0.11.
			if (!m_Deploying && ChuSceneContext.PlayerMovementFrame.NormalisedHeightFromGround < m_DeployHeight)
			{
				StartDeployChu();
			}
		}

		private void StartDeployChu()
		{
			// Guards against raising more than one button-down event before a state update clears
			// the flag.
			if (m_Deploying)
			{
				return;
			}

			m_Deploying = true;
			GalvoNor.KNEvents.Instance.Raise(new ChuButtonDownMessageEvent()
			{
				PlayerGuid = Player.Guid,
				Message = new ButtonDownMessage()
				{
					ButtonId = 1
				}
			});
		}

		private float GetRandomTimeToNextPosition()
		{
			// Higher ReactionSpeed gives a shorter interval, with a random 10% of the range added
			// or subtracted. Example: range (2, 6) and ReactionSpeed 80 give t = 0.2, so the base
			// is 2.8 and the result is 3.2 or 2.4.
			float timeToNextPosition = Mathf.Lerp(m_TimeToNextPositionRange.x, m_TimeToNextPositionRange.y, (100 - Personality.ReactionSpeed) / 100f);
			timeToNextPosition += ((Random.value > 0.5f) ? 1 : -1) * ((m_TimeToNextPositionRange.y - m_TimeToNextPositionRange.x) * 0.1f);
			return timeToNextPosition;
		}

		private void ChooseDeployStrategy()
		{
			// Random.Range with ints excludes the upper bound, so this picks one of the three
			// values 0 to 2 and replaces the serialized strategy.
			m_DeployStrategy = (DeployStrategy)System.Enum.ToObject(typeof(DeployStrategy), UnityEngine.Random.Range(0, 3));
			m_DeployHeight = 0.0f;
			switch (m_DeployStrategy)
			{
				// Lower thresholds deploy later: CAUTIOUS draws from 0.1 to 0.25, TACTICAL from
				// 0.1 to 0.15, and RISKY from 0.05 to 0.1.
				case DeployStrategy.CAUTIOUS:
					m_DeployHeight = UnityEngine.Random.Range(0.1f, 0.25f);
					break;
				case DeployStrategy.TACTICAL:
					m_DeployHeight = UnityEngine.Random.Range(0.1f, 0.15f);
					break;
				case DeployStrategy.RISKY:
					m_DeployHeight = UnityEngine.Random.Range(0.05f, 0.1f);
					break;
			}
		}

		private void SwitchNPCToAvoidAll()
		{
			m_AIGyroMovement.ClearAllSteerings();
			List<ServerPlayer> allPlayers = ChuSceneContext.PlayerManager.Players;
			float timeToNextPosition = GetRandomTimeToNextPosition();
			for (int i = 0; i < allPlayers.Count; ++i)
			{
				if (allPlayers[i] == Player)
				{
					continue;
				}

				AISteerToEvasion evasionScript = gameObject.AddComponent<AISteerToEvasion>();
				evasionScript.Target = allPlayers[i].cachedTransform;
				evasionScript.TimeToNextPosition = timeToNextPosition;
				evasionScript.SafetyDistance = 3.5f;
			}

			AISteerToTarget targetScript = gameObject.AddComponent<AISteerToTarget>();
			targetScript.Target = m_SafePoint;
			targetScript.TimeToNextPosition = timeToNextPosition;
			targetScript.Weight = 0.8f;
		}

		private void ChooseTarget()
		{
			if (m_Target != null)
			{
				// Dropping the target here means a new one is picked on the next update, not this
				// one.
				if (!m_Target.IsAlive || ((ChuPlayer)m_Target).PulledChute)
				{
					// Target died or is no longer valid :(
					m_Target = null;
				}
			}
			else
			{
				// Retrieve valid players
				List<ServerPlayer> allPlayers = ChuSceneContext.PlayerManager.Players.ToList();
				// Excludes this bot by Guid, plus dead players and anyone who has pulled the
				// chute.
				List<ServerPlayer> validPlayers = allPlayers.Where(p => p.Guid != Player.Guid && p.IsAlive && !((ChuPlayer)p).PulledChute).ToList();
				if (validPlayers.Count == 0)
				{
					m_LastPlayer = true;
					return;
				}

				// Target a player in first place
				int maxScore = validPlayers.Max(p => p.PlayerData.PointsCount);
				List<ServerPlayer> topScoringPlayers = validPlayers.Where(p => p.PlayerData.PointsCount == maxScore).ToList();
				// Ties at the top score are broken at random. For example, two players both on 5
				// points each have a 50% chance.
				m_Target = topScoringPlayers[UnityEngine.Random.Range(0, topScoringPlayers.Count)];
				if (m_Target != null)
				{
					return;
				}
			}
		}
	}
}
