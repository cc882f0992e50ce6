namespace Frantics.Rocket
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Avatars;
	using Particles;
	using GalvoNor;
	using UnityEngine;

	/// <summary>
	/// The body of a rocket: carries the boosters, the specials, the boost items and the pilot,
	/// and flies the rocket each fixed step. Held boosters push along the frame's up, each with
	/// its own startup curve; the tilt input turns the frame toward an angle of at most
	/// MaxFrameRotation, so the thrust steers the rocket sideways. Hits push it over time, stuns
	/// and freezes show their effects, and the mass can be changed for a while.
	/// </summary>
	public class RocketFrame : BaseGameObject, IRocketPart
	{
		[Serializable]
		public enum FrameType : byte
		{
			STANDARD,
			COUCH,
			BEACH_CHAIR,
			LADDER,
			BUBBLE,
		}

		#region Private Vars

		[SerializeField]
		private FrameType	m_Type;

		[Header("Attach points")]
		[SerializeField]
		private Transform	m_PilotSeat;
		[SerializeField]
		private Transform	m_BoosterPoint;
		[SerializeField]
		private Transform	m_SpecialPoint;
		[SerializeField]
		private Transform	m_BoostItemPoint;

		/// <summary>
		/// How far apart the parts of one attach point sit, side by side along the frame's right.
		/// </summary>
		[SerializeField]
		private float		m_PartSpacing = 0.6f;

		/// <summary>
		/// Degrees per second the frame turns toward its tilt when no booster says otherwise.
		/// </summary>
		[SerializeField]
		private float		m_DefaultRotationSpeed = 90f;

		[Header("Effects")]
		[SerializeField]
		private ParticleList.ParticleSystems	m_FrozenParticles = ParticleList.ParticleSystems.PRT_FREEZERAY;
		[SerializeField]
		private ParticleList.ParticleSystems	m_StunParticles = ParticleList.ParticleSystems.PRT_IMP_LAZERHIT;

		private Rigidbody	m_Body;
		private float		m_DefaultMass = -1f;
		private bool		m_IsFiring;

		private List<RocketBooster>		m_BoostersLeft = new List<RocketBooster>();
		private List<RocketBooster>		m_BoostersRight = new List<RocketBooster>();
		private List<RocketSpecial>		m_Specials = new List<RocketSpecial>();
		private List<RocketBoostItem>	m_BoostItems = new List<RocketBoostItem>();

		private List<FranticsParticleSystem>	m_Effects = new List<FranticsParticleSystem>();

		#endregion

		#region Properties

		public RocketPartType	PartType
		{
			get { return RocketPartType.FRAME; }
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

		public FrameType Type
		{
			get { return m_Type; }
		}

		public RocketPlayer Player { get; set; }

		public Transform PilotSeatPos
		{
			get { return m_PilotSeat; }
		}

		public List<RocketBooster> BoostersLeft
		{
			get { return m_BoostersLeft; }
		}

		public List<RocketBooster> BoostersRight
		{
			get { return m_BoostersRight; }
		}

		public List<RocketSpecial> Specials
		{
			get { return m_Specials; }
		}

		#endregion

		protected override void Awake()
		{
			base.Awake();

			m_DefaultMass = Body.mass;
		}

		#region Parts

		/// <summary>
		/// Mounts the parts on the frame's attach points, side by side where a point holds
		/// several; a null avatar leaves the pilot where it is.
		/// </summary>
		public void AttachParts(List<RocketBooster> boostersLeft, List<RocketBooster> boostersRight, List<RocketSpecial> specials, List<RocketBoostItem> boostItems, PlayerAvatarView avatar)
		{
			m_BoostersLeft = boostersLeft;
			m_BoostersRight = boostersRight;
			// The debug vehicle may hand in a null special.
			m_Specials = specials.FindAll(s => s != null);
			m_BoostItems = boostItems;

			var boosters = new List<RocketBooster>(boostersLeft);
			boosters.AddRange(boostersRight);
			AttachAll(boosters, m_BoosterPoint);
			AttachAll(m_Specials, m_SpecialPoint);
			AttachAll(m_BoostItems, m_BoostItemPoint);

			if (avatar != null)
			{
				AttachAvatar(avatar);
			}
		}

		public void AttachAvatar(PlayerAvatarView avatar)
		{
			avatar.transform.SetParent(m_PilotSeat, false);
			avatar.transform.localPosition = Vector3.zero;
			avatar.transform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// Removes the rocket: its parts and the frame itself.
		/// </summary>
		public void ClearParts()
		{
			var parts = new List<Component>(m_BoostersLeft);
			parts.AddRange(m_BoostersRight);
			parts.AddRange(m_Specials);
			parts.AddRange(m_BoostItems);
			foreach (Component part in parts)
			{
				if (part != null)
				{
					Destroy(part.gameObject);
				}
			}
			m_BoostersLeft.Clear();
			m_BoostersRight.Clear();
			m_Specials.Clear();
			m_BoostItems.Clear();
			ClearEffects();
			Destroy(gameObject);
		}

		private void AttachAll<T>(List<T> parts, Transform point) where T : Component
		{
			for (int i = 0; i < parts.Count; i++)
			{
				// Centred on the point: two parts sit half a spacing to each side of it.
				float offset = (i - (parts.Count - 1) / 2f) * m_PartSpacing;
				parts[i].transform.SetParent(cachedTransform);
				parts[i].transform.position = point.position + point.right * offset;
				parts[i].transform.rotation = point.rotation;
			}
		}

		#endregion

		#region Flight

		/// <summary>
		/// Flies the rocket for one fixed step. The held side's boosters push along the frame's
		/// up at their startup curve's fraction; when the rocket can steer, the frame turns toward
		/// the tilt (the input saturated by RotationLerp, up to MaxFrameRotation either way) at
		/// its boosters' rotation speed. A stunned rocket neither pushes nor steers.
		/// </summary>
		public void UpdateEngine(bool isLeftDown, bool isRightDown, bool canSteer, float rotationInput)
		{
			bool firing = (isLeftDown || isRightDown) && canSteer;
			if (firing && !m_IsFiring)
			{
				D.GameLog("Player " + Player.PlayerID + "'s boosters fire (tilt " + rotationInput + ")");
			}
			m_IsFiring = firing;
			Fire(m_BoostersLeft, isLeftDown && canSteer);
			Fire(m_BoostersRight, isRightDown && canSteer);

			if (canSteer && !Body.isKinematic)
			{
				RocketRules rules = RocketRules.Instance;
				float tilt = Mathf.Clamp(rotationInput * rules.RotationLerp, -1f, 1f);
				float target = -tilt * rules.MaxFrameRotation;
				float current = cachedTransform.eulerAngles.z;
				float step = GetRotationSpeed() * Time.fixedDeltaTime;
				float angle = current + Mathf.Clamp(Mathf.DeltaAngle(current, target), -step, step);
				Body.angularVelocity = Vector3.zero;
				Body.MoveRotation(Quaternion.Euler(0f, 0f, angle));
			}
		}

		/// <summary>
		/// Stops every booster's push and effect.
		/// </summary>
		public void DisableBoosters()
		{
			Fire(m_BoostersLeft, false);
			Fire(m_BoostersRight, false);
		}

		private void Fire(List<RocketBooster> boosters, bool on)
		{
			float force = 0f;
			foreach (RocketBooster booster in boosters)
			{
				float fraction = on ? booster.GetStartupForceFraction() : 0f;
				booster.BoosterEnabled(on, fraction);
				force += booster.Stats.PushForce * fraction;
			}

			if (force > 0f)
			{
				Body.AddForce(cachedTransform.up * force);
			}
		}

		private float GetRotationSpeed()
		{
			float speed = 0f;
			int count = 0;
			foreach (RocketBooster booster in m_BoostersLeft)
			{
				speed += booster.Stats.RotationSpeed;
				count++;
			}
			foreach (RocketBooster booster in m_BoostersRight)
			{
				speed += booster.Stats.RotationSpeed;
				count++;
			}
			return count > 0 && speed > 0f ? speed / count : m_DefaultRotationSpeed;
		}

		/// <summary>
		/// After the delay, pushes the rocket with the force and turns it with the torque (about
		/// the axis facing the camera) on every fixed step for the duration.
		/// </summary>
		public void AddForceOverTime(Vector3 force, float torque, float delay, float duration)
		{
			StartCoroutine(ApplyForceOverTime(force, torque, delay, duration));
		}

		private IEnumerator ApplyForceOverTime(Vector3 force, float torque, float delay, float duration)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			for (float time = 0f; time < duration; time += Time.fixedDeltaTime)
			{
				Body.AddForce(force);
				Body.AddTorque(Vector3.forward * torque);
				yield return new WaitForFixedUpdate();
			}
		}

		#endregion

		#region Mass

		/// <summary>
		/// Scales the frame's own mass by the factor (0.1 makes it ten times lighter) until
		/// RestoreDefaultMass.
		/// </summary>
		public void ChangeMass(float factor)
		{
			Body.mass = m_DefaultMass * factor;
		}

		public void RestoreDefaultMass()
		{
			if (m_DefaultMass > 0f)
			{
				Body.mass = m_DefaultMass;
			}
		}

		#endregion

		#region Effects

		public void ShowFrozenEffect()
		{
			PlayEffect(m_FrozenParticles);
		}

		public void PlayStunEffect()
		{
			PlayEffect(m_StunParticles);
		}

		/// <summary>
		/// Stops the frozen and stun effects still showing.
		/// </summary>
		public void ClearEffects()
		{
			foreach (FranticsParticleSystem effect in m_Effects)
			{
				if (effect != null)
				{
					effect.StopParticleSystem();
				}
			}
			m_Effects.Clear();
		}

		private void PlayEffect(ParticleList.ParticleSystems id)
		{
			FranticsParticleSystem effect = ParticleHelper.PlayParticleSystem(id, cachedTransform.position, Vector3.up, -1f, true, cachedTransform);
			if (effect != null)
			{
				m_Effects.Add(effect);
			}
		}

		#endregion
	}
}
