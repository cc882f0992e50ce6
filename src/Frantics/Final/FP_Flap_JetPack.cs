/*
 * A final-game player with a jetpack. The action starts a timed burn once the cooldown has passed,
 * the player is no more than one unit below its free-moving start height, it wasn't hit within
 * m_HitDelay and it isn't incapacitated. During a burn gravity is off and the speed coefficient is
 * swapped. The player is pushed forward and eased toward a ride height above the start height.
 * Other players with a smaller world z within range are shoved away. StopBurn restores the saved
 * coefficient and gravity. The jet sound handle is fetched at initialization and released on
 * destroy.
 */
using GalvoNor;
using System.Linq;
using UnityEngine;
using Frantics.Flap;
using Frantics.Particles;
using GalvoNor.Audio;

namespace Frantics.Final
{
	using Frantics.PlayerComponents;

	public class FP_Flap_JetPack : FinalPlayer
	{
		[Header("Jetpack")]
		[ SerializeField] FlapJetpack m_Jetpack;
		[SerializeField] Transform m_StompEffectParent;
		[SerializeField] ParticleList.ParticleSystems m_JetExhaustParticle = ParticleList.ParticleSystems.PRT_DIR_SMOKE_OLD_THRUSTER;
		[ SerializeField] float m_HitDelay = 0.2f;
		float m_LastBurnTime, m_NextBurnTimeStep;
		bool m_Burning;
		float m_StartSpeedCoef;
		float m_DefaultHeight;
		FinalPlayer[] m_OtherPlayers;
		FranticsParticleSystem m_ExhaustParticles;
		AudioClipHandle m_JetPackBurst;

		public override void ApplyCurrentBoosts(bool consume = true)
		{
			base.ApplyCurrentBoosts(consume);
			// After boosts are applied, the jetpack reference is re-read from the children,
			// replacing the serialized one.
			m_Jetpack = GetComponentInChildren<FlapJetpack>();
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();
            ApplyCurrentBoosts(false);
            m_Jetpack.PlayerID = this.PlayerID;
            // This coefficient is the one StopBurn restores after each burn.
            m_StartSpeedCoef = m_PlayerMovementController.SpeedCoefficient;
			m_JetPackBurst = AudioHelper.GetAudio(AudioList.Sounds.FINAL_JET);
		}

		protected override void SpecificFinalAction()
		{
			CheckForButtonPressBrakes();
            if(m_LastBurnTime + FinalRules.Instance.JetCooldown < Time.time)
			{
                // Example: with a start height of 2, y 1.2 allows a burn because it exceeds 1,
                // while y 0.8 does not.
                if (cachedTransform.position.y > m_DefaultHeight - 1f && (m_LastHitTime + m_HitDelay < Time.time) && !IsIncapacitated)
				{
					StartBurn();
				}
			}
		}

		void StartBurn()
		{
			m_NextBurnTimeStep = 0f;
			m_LastBurnTime = Time.time;
			m_Burning = true;
			m_PlayerMovementController.SpeedCoefficient = FinalRules.Instance.JetForwardSpeedCoef;
			m_Jetpack.SetBurstDuration(FinalRules.Instance.JetDuration);
			cachedRigidbody.useGravity = false;
			// Any previous exhaust is stopped so only one exhaust system follows the player.
			if (m_ExhaustParticles != null)
			{
				ParticleHelper.StopParticleSystem(m_ExhaustParticles);
			}
			m_ExhaustParticles = ParticleHelper.PlayParticleSystem(m_JetExhaustParticle, Vector3.zero, Vector3.down, -1f, true, cachedTransform);

			StopSkidding();
			SetAnimationParameter("Flying", true);
			SetAnimationTrigger("Jet start");
			if(m_JetPackBurst != null)
				m_JetPackBurst.Play();
		}

		void StopBurn()
		{
			m_Burning = false;
			m_PlayerMovementController.SpeedCoefficient = m_StartSpeedCoef;
			m_Jetpack.SetBurstDuration(0);
			cachedRigidbody.useGravity = true;
			if (m_ExhaustParticles != null)
                {
				    ParticleHelper.StopParticleSystem(m_ExhaustParticles);
                }
			SetAnimationParameter("Flying", false);
			StartSkidding();
			if(m_JetPackBurst != null)
				m_JetPackBurst.Stop();
		}

		protected override void OnFreeMovingEnter(GalvoNor.FSMState fromState)
		{
			base.OnFreeMovingEnter(fromState);
			// Recorded on every free-moving entry; the burn check and ride height are both
			// measured from it.
			m_DefaultHeight = cachedTransform.position.y;
			m_Jetpack.TurnOnFlames();
			if (m_OtherPlayers == null)
            {
                // Built once from the players whose Guid differs from this one, cast to
                // FinalPlayer.
                m_OtherPlayers = Final.PlayerManager.Players.Where(p => p.Guid != Guid).Select(p => (FinalPlayer)p).ToArray();
            }
            
			// Starting with StopBurn clears any burn state, speed coefficient or gravity change
			// left from before.
			StopBurn();
			m_Jetpack.ReactivateEngines();
		}

		protected override void OnFreeMovingUpdate()
		{
			base.OnFreeMovingUpdate();
			if(m_Burning)
			{
				// The burn ends JetDuration seconds after it started, measured from
				// m_LastBurnTime.
				if (m_Burning && m_LastBurnTime + FinalRules.Instance.JetDuration < Time.time)
				{
					StopBurn();
				}
				else if ((m_LastHitTime + m_HitDelay < Time.time) && !IsIncapacitated)
				{
					ApplyBurnForces();
				}
			}
		}

		protected override void OnFreeMovingExit(GalvoNor.FSMState to)
		{
			base.OnFreeMovingExit(to);
			StopBurn();
			m_Jetpack.TurnOffFlames();
		}

		void ApplyBurnForces()
		{
			// Scaling the impulse by Time.deltaTime spreads JetForwardForce over a second of
			// burning.
			cachedRigidbody.AddForce(cachedTransform.forward * FinalRules.Instance.JetForwardForce * Time.deltaTime, ForceMode.Impulse);

			var target_pos = new Vector3(cachedTransform.position.x, m_DefaultHeight + FinalRules.Instance.JetRideHeight, cachedTransform.position.z);
			// Moves the transform directly; a factor of deltaTime*3 closes about 5 percent of the
			// gap per frame at 60 frames per second.
			cachedTransform.position = Vector3.Lerp(cachedTransform.position, target_pos, Time.deltaTime * 3f);

			for (int i = 0; i < m_OtherPlayers.Length; i++)
			{
				// Only players with a smaller world z are pushed.
				if (m_OtherPlayers[i].cachedTransform.position.z < cachedTransform.position.z)
				{
					var heading = m_OtherPlayers[i].cachedTransform.position - cachedTransform.position;
					heading.y = 0;
					// Squared distances avoid a square root; a push range of 3 compares against 9.
					if (heading.sqrMagnitude < FinalRules.Instance.JetPushRange * FinalRules.Instance.JetPushRange)
					{
						m_OtherPlayers[i].cachedRigidbody.AddForce(heading.normalized * FinalRules.Instance.JetPushForce);
					}
				}
			}
		}

		protected override void OnDeadEnter(GalvoNor.FSMState fromState)
		{
			base.OnDeadEnter(fromState);
			if(NumberOfLives <= 0)
			{
				// On the final life the burn ends and the jetpack is hidden; Reset shows it again.
				StopBurn();
				m_Jetpack.cachedGameObject.SetActive(false);
			}
		}

		public override void Reset()
		{
			StopBurn();
			m_Jetpack.cachedGameObject.SetActive(true);
			base.Reset();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Releases the handle fetched in OnPlayerInitialized.
			if(m_JetPackBurst != null)
				m_JetPackBurst.Release();
		}
	}
}
