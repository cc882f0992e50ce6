/*
 * Game rules asset for the Psycho mode, created from the asset menu and grouped by inspector
 * headers. Other code reaches it through the static Instance, which finds the rules through a
 * scene context on first use and caches them. PsychoSlowMoManager takes its slow motion values
 * from here, and PsychoSpeedBooster takes its push force. Lance tuning is split into two
 * PsychoLanceSettings objects.
 */
namespace Frantics.Psycho
{
	using UnityEngine;
	using Frantics.Core;
	using static D;

	[CreateAssetMenu(menuName = "Game rules/Psycho")]
	public class PsychoRules : GameRules
	{
		[Header("Game")]
		public float DelayAfterZoomBeforeDonutExplode = 0.5f;

		public float IntervalBetweenExplodingDonuts = 0.5f;
		public float DelayAfterExplosionBeforeRoundEnds = 2f;
		[Tooltip("If enabled, all donuts will be removed from player when hit.")]
		public bool ImpactReleasesAllDonuts = true;
		[Tooltip("If enabled, the explosive donut will be transfered first, if transferring donuts to colliding player.")]
		public bool TransferExplosiveDonutFirst;
		[Tooltip("Of the donuts lost on impact, how many will be transfered to the hitting player.")]
		public int AmountOfDonutsToTransfer = 1;
		[Tooltip("Only used if 'Impact Releases All Donuts' is false. In that case, this curve determines how many donuts to drop, based on impact force.")]
		public AnimationCurve CollisionMagnitudeToDonutLossCurve = new AnimationCurve();

		public float DeathForceMultiplier = 1f;
		/// <summary>
		/// Scales the forward vector in PsychoSpeedBooster.GetPushForce; with the default of 1, the
		/// push has unit length along the booster's facing.
		/// </summary>
		public float SpeedBoostersPushForce = 1f;

		[Header("Player")]
		public ParticleList.ParticleSystems HitBodyParticle = ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF_SMALL;

		[Header("Lance")]
		public PsychoLanceSettings NormalLanceSettings = new PsychoLanceSettings();
		public PsychoLanceSettings SuperLanceSettings = new PsychoLanceSettings();

		[Header("Donut")]
		public bool EnableGreenDonut = true;
		public float DonutPulsateSize = 1.5f;
		public float DonutPulsateDuration = 0.5f;
		public int ValuableDonutValue = 3;
		public float DonutReleaseForce = 0.1f;
		public float DonutMaxSpeed = 10f;
		public bool PulsateBombDonutWhenCarried;
		public float ExplosiveDonutRevealTimeAtStart = 7f;
		public float ExplosiveDonutRevealTimeAtEnd = 7f;
		public bool AlwaysRevealExplosiveDonut;

		[Header("Camera")]
		public float PlayerImpactShakeIntensity = 0.3f;
		public float PlayerImpactShakeDuration = 0.5f;
		public bool ZoomOnExplodingDonut;
		public float ZoomOnExplodingDonutDuration = 0.5f;

		[Header("Slow Mo")]
		public float SlowMoVelocityThreshold = 3;
		public bool SlowMoOnlyOnValuableDonut = true;
		/// <summary>
		/// Passed with SlowMoDuration to TimeManager.StartSlowMo each time an EnterSlowMo event
		/// arrives.
		/// </summary>
		public float SlowMoFactor = .18f;
		public float SlowMoDuration = 1;

		[Header("Animation")]
		public float UnicycleAnimationSpeedFactor = 1f;

		[Header("Tutorial")]
		public float DelayBeforeMovementTutorial = 0.5f;
		public float DelayBeforeSwingTutorial = 6f;
		public float SecundaryControlDurationTime = 5f;
		public float SecundaryControlHoldTime = 6f;
		public float SwingPracticeTime = 10;

		[Header("Obstacles")]
		public float BumpersImpactForce = 70;
		public bool BumpersRemoveDonuts = true;

		[Header("Boost")]
		public float SpeedUnicycleAcceleration = 10f;
		public ParticleList.ParticleSystems SpeedUnicycleTrailEffect = ParticleList.ParticleSystems.PRT_DIR_SPEEDTRAIL;

		private static PsychoRules m_CurrentRules;
		public static PsychoRules Instance
		{
			get
			{
				// Unity's overloaded null check makes a destroyed rules asset trigger a fresh
				// lookup as well, not only the first call.
				if (m_CurrentRules == null)
				{
					var myScene = FindObjectOfType<PsychoSceneContext>();
					// Prefers the server-side PsychoSceneContext and falls back to
					// PsychoClientSceneContext; if neither is found, FindObjectOfType returns null
					// and reading PsychoRules from it throws a NullReferenceException.
					m_CurrentRules = myScene == null ? FindObjectOfType<PsychoClientSceneContext>().PsychoRules : myScene.PsychoRules;
				}
				return m_CurrentRules;
			}
		}

		public enum EImpactRule
		{
			RELEASE,
			TRANSFER,
			TRANSFER_AND_RELEASE,
		}
	}
}
