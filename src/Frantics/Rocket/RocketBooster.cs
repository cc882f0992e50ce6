/*
 * A rocket booster part that turns on/off calls into startup timing and exhaust particle scale.
 * BoosterEnabled compares each call's on state with the previous call, stamping the start time
 * that GetStartupForceFraction measures from. Start creates the particles and, when RocketRules
 * asks for it, overwrites this booster's stats and main body with those of the player's NORMAL
 * booster. Subclasses hook in through BoosterEnabled and GetStoppingDelay.
 */
namespace Frantics.Rocket
{
	using System;
	using DG.Tweening;
	using static D;
	using Particles;
	using UnityEngine;
	using GalvoNor;
	using Avatars;
	using Core;

	public class RocketBooster : BaseGameObject, IRocketPart
	{
		[Serializable]
		public enum BoosterType : byte
		{
			NORMAL,
			SUPER,
			OLD,
			ECO,
			HARD_TO_STOP,
		}

		/// <summary>
		/// Tuning for one booster; Start overwrites its force, rotation and startup-curve fields
		/// with the NORMAL booster's values when MakeAllBoostersDefault is set.
		/// </summary>
		[Serializable]
		public class BoosterStats
		{
			public float				PushForce;
			public float				FuelUsePerSecond;

			public AnimationCurve		StartupForceCurve;
			public bool					LoopStartupForceCurve;

			public float				RotationSpeed;
			public ParticleList.ParticleSystems				Particles;
			public AudioList.Sounds						MotorSound;
		}

		private Rigidbody	m_Body;
		[SerializeField]
		private string		m_DisplayName;
		[SerializeField]
		private BoosterType	m_Type;
		[SerializeField]
		private BoosterStats	m_Stats;

		private FixedJoint			m_Joint;
		private RocketPlayer		m_Player;
		private RocketServerSceneContext	m_SceneContext;

		[SerializeField]
		private Transform		m_ParticlesPos;

		[SerializeField]
		private float			m_ParticlesPosOffsetOnZ;

		private float			m_CooldownTimer;
		private float			m_StartupTimer;
		/// <summary>
		/// The on state from the previous BoosterEnabled call, used to detect off-to-on and
		/// on-to-off transitions.
		/// </summary>
		private bool			m_LastFrameBoosterEnabled;

		private FranticsParticleSystem m_Particles;

		[SerializeField]
		private float m_ParticlesScaleMultiplier = 1f;

		public RocketPartType	PartType
		{
			get { return RocketPartType.BOOSTER; }
		}

		public Rigidbody Body
		{
			get
			{
				if (m_Body == null)
				{
					m_Body = GetComponent<Rigidbody>();
				}

				return m_Body;
			}
		}

		public string DisplayName
		{
			get { return m_DisplayName; }
		}

		public BoosterType Type
		{
			get { return m_Type; }
		}

		public BoosterStats Stats
		{
			get { return m_Stats; }
		}

		public FixedJoint Joint
		{
			get
			{
				if (m_Joint == null)
				{
					m_Joint = GetComponent<FixedJoint>();
				}

				return m_Joint;
			}
		}

		public bool	IsLeftBooster
		{ private get; set; }

		public RocketPlayer Player
		{
			get { return m_Player; }
		}

		public RocketServerSceneContext SceneContext
		{
			get { return m_SceneContext; }
		}

		public virtual void Initialize(RocketPlayer player, RocketServerSceneContext sceneContext)
		{
			m_Player = player;
			m_SceneContext = sceneContext;
		}

		protected override void Start()
		{
			base.Start();

			if (Stats.Particles != ParticleList.ParticleSystems.NONE)
			{
				CreateParticles();
			}

			if (RocketRules.Instance.MakeAllBoostersDefault)
			{
				RocketPlayer player = GetComponentInParent<RocketPlayer>();
				RocketBooster defaultBooster = player.Rocket.PartManager.GetBooster(BoosterType.NORMAL);

				Stats.PushForce = defaultBooster.Stats.PushForce;
				Stats.RotationSpeed = defaultBooster.Stats.RotationSpeed;
				Stats.StartupForceCurve = defaultBooster.Stats.StartupForceCurve;
				Stats.LoopStartupForceCurve = defaultBooster.Stats.LoopStartupForceCurve;
				
				bool first = true;
				// Unity lists this object's own Rigidbody first when it has one. That first body
				// takes the NORMAL booster's mass and drag, and each later body that is neither a
				// rocket part nor an avatar view has its object deactivated.
				foreach (var body in GetComponentsInChildren<Rigidbody>())
				{
					if (first == false)
					{
						if (body.GetComponent<IRocketPart>() == null
							&& body.GetComponent<Avatars.PlayerAvatarView>() == null)
						{
							GameLog("Disabling obj: " + body.gameObject + ", this: " + gameObject, gameObject);
							body.gameObject.SetActive(false);
						}
					}
					else
					{
						body.mass = defaultBooster.Body.mass;
						body.drag = defaultBooster.Body.drag;
						body.angularDrag = defaultBooster.Body.angularDrag;
					}
					first = false;
				}
			}
		}

		public float GetStartupForceFraction()
		{
			var curve = Stats.StartupForceCurve;
			// The curve needs at least one key; its last key's time is the curve length. Example:
			// with length 2, switched on at Time.time 10 and now at 13, the elapsed 3 becomes 1
			// when looping (3 % 2) and 2 when clamped. A looping curve whose last key sits at 0
			// yields NaN.
			float curveLength = curve.keys[curve.keys.Length-1].time;

			float time = Time.time - m_StartupTimer;

			if (Stats.LoopStartupForceCurve)
			{
				time %= curveLength;
			}
			else
			{
				time = Mathf.Clamp(time, 0, curveLength);
			}
		
			return Stats.StartupForceCurve.Evaluate(time);
		}

		public virtual void BoosterEnabled(bool on, float forceFrac)
		{
			// Rising edge: the startup timing restarts, so the startup curve replays from its
			// beginning each time the booster is switched on.
			if (m_LastFrameBoosterEnabled == false && on)
			{
				m_StartupTimer = Time.time;
			}

			if (m_LastFrameBoosterEnabled == true && on == false)
			{
				m_CooldownTimer = Time.time;
			}

			// Particles are created here if Start did not make them; their scale is forceFrac
			// times the multiplier, for example 0.5 times 2 gives 1.
			if (m_Particles == null)
			{
				CreateParticles();
			}

			if (m_Particles != null)
			{
				m_Particles.SetScale(forceFrac * m_ParticlesScaleMultiplier);
			}

			m_LastFrameBoosterEnabled = on;
		}

		private void CreateParticles()
		{
			if (m_Particles == null)
			{
				// Spawned at the booster pointing down its local up axis, then parented and placed
				// from m_ParticlesPos when it is set, otherwise at the local origin tilted 90
				// degrees about X.
				m_Particles = ParticleHelper.PlayParticleSystem(Stats.Particles, transform.position, -transform.up);

				if (m_Particles)
				{
					m_Particles.transform.SetParent(transform);
					m_Particles.transform.localPosition = m_ParticlesPos ? m_ParticlesPos.localPosition : Vector3.zero;
					m_Particles.transform.position += Vector3.forward * m_ParticlesPosOffsetOnZ;
					m_Particles.transform.localRotation = m_ParticlesPos ? m_ParticlesPos.localRotation : Quaternion.Euler(90f, 0f, 0f);

					// Zero scale keeps the effect invisible until BoosterEnabled sets a scale.
					m_Particles.SetScale(0f);
				}
			}
		}

		/// <summary>
		/// The base booster stops without delay; RocketHardToStopBooster returns its own value.
		/// </summary>
		public virtual float GetStoppingDelay()
		{
			return 0f;
		}
	}
}
