using Frantics.Final;
using Frantics.PlayerComponents;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Psycho
{
	/// <summary>
	/// The lance of a unicycle player. It lives beside its owner (not under it), follows the
	/// owner's position each frame and sets the heading that the owner's visuals copy: it turns
	/// toward the direction of travel, or spins on its own when the settings ask for a rotating
	/// lance. The power move spins it fast for a while, then it cools down. Its colliders collect
	/// loose donuts onto the collection root and hit other players: in the Psycho game a hit runs
	/// the owner's HitOtherPlayer, in the final it pushes the other player away.
	/// </summary>
	public class PsychoLance : BaseGameObject
	{
		#region Variables

		[SerializeField]
		private Transform m_CollectionRoot;

		/// <summary>
		/// The point of the lance; a hit that touches one of these colliders is a lance tip hit.
		/// </summary>
		[SerializeField]
		private Collider[] m_TipColliders = new Collider[0];

		[SerializeField]
		private float m_MinimumSpeedToTurn = 0.2f;

		/// <summary>
		/// Hits against the same target closer together than this count once.
		/// </summary>
		[SerializeField]
		private float m_HitInterval = 0.2f;

		private ServerPlayer m_Owner;
		private PsychoPlayer m_PsychoOwner;
		private FinalPlayer m_FinalOwner;

		private bool m_Rotate;
		private float m_PowerMoveDuration;
		private float m_PowerMoveCooldown;
		private float m_RotationSpeed;
		private float m_PowerMoveRotationSpeed;
		private bool m_IsFinal;

		private bool m_LanceEnabled = true;
		private bool m_IsInPowerMove;
		private float m_PowerMoveEndTime;
		private float m_CooldownEndTime;

		private float m_LastHitTimeStamp = float.MinValue;

		private Collider[] m_Colliders;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// Collected donuts are parented here and spaced along its local axes.
		/// </summary>
		public Transform CollectionRoot
		{
			get
			{
				if (m_CollectionRoot == null)
				{
					m_CollectionRoot = cachedTransform;
				}

				return m_CollectionRoot;
			}
		}

		public ServerPlayer Owner
		{
			get { return m_Owner; }
		}

		/// <summary>
		/// A disabled lance neither swings nor hits players; turning it off stops a running power
		/// move.
		/// </summary>
		public bool EnableLance
		{
			get
			{
				return m_LanceEnabled;
			}
			set
			{
				m_LanceEnabled = value;

				if (!m_LanceEnabled)
				{
					CancelPowerMove();
				}
			}
		}

		private Collider[] Colliders
		{
			get
			{
				if (m_Colliders == null || m_Colliders.Length == 0)
				{
					m_Colliders = GetComponentsInChildren<Collider>(true);
				}

				return m_Colliders;
			}
		}

		#endregion // Getters/Setters

		#region Init

		/// <summary>
		/// Binds the lance to its owner and takes the settings of the lance in use. The final passes
		/// isFinal, so hits are applied to final players instead of going through the donut rules.
		/// </summary>
		public void Initialize(ServerPlayer owner, bool rotate, float powerMoveDuration, float powerMoveCooldown, float rotationSpeed, float powerMoveRotationSpeed, bool isFinal = false)
		{
			m_Owner = owner;
			m_PsychoOwner = owner as PsychoPlayer;
			m_FinalOwner = owner as FinalPlayer;

			m_Rotate = rotate;
			m_PowerMoveDuration = powerMoveDuration;
			m_PowerMoveCooldown = powerMoveCooldown;
			m_RotationSpeed = rotationSpeed;
			m_PowerMoveRotationSpeed = powerMoveRotationSpeed;
			m_IsFinal = isFinal;

			m_IsInPowerMove = false;
			m_PowerMoveEndTime = 0f;
			m_CooldownEndTime = 0f;

			// Starts on the owner, facing where the owner faces.
			cachedTransform.position = m_Owner.cachedTransform.position;
			Vector3 forward = m_Owner.cachedTransform.forward;
			forward.y = 0f;
			if (forward.sqrMagnitude > 0f)
			{
				cachedTransform.rotation = Quaternion.LookRotation(forward.normalized, Vector3.up);
			}

			// The lance never pushes its own owner.
			Collider[] ownerColliders = m_Owner.GetComponentsInChildren<Collider>(true);
			for (int i = 0; i < Colliders.Length; i++)
			{
				for (int j = 0; j < ownerColliders.Length; j++)
				{
					Physics.IgnoreCollision(Colliders[i], ownerColliders[j]);
				}
			}
		}

		#endregion // Init

		#region Power Move

		public bool CanDoPowerMove()
		{
			return m_LanceEnabled && !m_IsInPowerMove && Time.time >= m_CooldownEndTime;
		}

		/// <summary>
		/// Spins the lance at the power move speed for the power move duration; ignored while
		/// disabled, spinning or cooling down.
		/// </summary>
		public void PowerMove()
		{
			if (!CanDoPowerMove())
			{
				return;
			}

			m_IsInPowerMove = true;
			m_PowerMoveEndTime = Time.time + m_PowerMoveDuration;
			m_CooldownEndTime = m_PowerMoveEndTime + m_PowerMoveCooldown;

			AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_LANCESWING);
		}

		/// <summary>
		/// Stops a running power move; the cooldown then counts from now.
		/// </summary>
		public void CancelPowerMove()
		{
			if (!m_IsInPowerMove)
			{
				return;
			}

			m_IsInPowerMove = false;
			m_CooldownEndTime = Time.time + m_PowerMoveCooldown;
		}

		#endregion // Power Move

		#region Colliders

		public void SetCollidersEnabled(bool enable)
		{
			for (int i = 0; i < Colliders.Length; i++)
			{
				if (Colliders[i] != null)
				{
					Colliders[i].enabled = enable;
				}
			}
		}

		#endregion // Colliders

		#region Update

		private void Update()
		{
			if (m_Owner == null)
			{
				return;
			}

			if (m_IsInPowerMove && Time.time >= m_PowerMoveEndTime)
			{
				m_IsInPowerMove = false;
			}

			cachedTransform.position = m_Owner.cachedTransform.position;

			if (m_IsInPowerMove)
			{
				cachedTransform.Rotate(Vector3.up, m_PowerMoveRotationSpeed * Time.deltaTime, Space.World);
			}
			else if (m_Rotate)
			{
				cachedTransform.Rotate(Vector3.up, m_RotationSpeed * Time.deltaTime, Space.World);
			}
			else
			{
				// Turns toward the direction of travel; standing still keeps the heading.
				Vector3 velocity = m_Owner.cachedRigidbody.velocity;
				velocity.y = 0f;

				if (velocity.magnitude > m_MinimumSpeedToTurn)
				{
					Quaternion target = Quaternion.LookRotation(velocity.normalized, Vector3.up);
					cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, target, m_RotationSpeed * Time.deltaTime);
				}
			}
		}

		#endregion // Update

		#region Collisions

		/// <summary>
		/// Loose donuts touched by the lance go onto it, while the owner has room for them.
		/// </summary>
		private void OnTriggerEnter(Collider other)
		{
			if (m_PsychoOwner == null || m_IsFinal)
			{
				return;
			}

			PsychoDonut donut = other.GetComponentInParent<PsychoDonut>();
			if (donut == null || donut.Player != null)
			{
				return;
			}

			if (m_PsychoOwner.CurrentState != PsychoPlayer.EPlayerState.FREE_MOVING)
			{
				return;
			}

			donut.CollectedByPlayer(m_PsychoOwner, false, false);
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (m_Owner == null || collision.contactCount == 0)
			{
				return;
			}

			ContactPoint contact = collision.GetContact(0);

			// A donut that the lance bumps into is collected like one it passes through.
			if (!m_IsFinal)
			{
				PsychoDonut donut = collision.collider.GetComponentInParent<PsychoDonut>();
				if (donut != null)
				{
					OnTriggerEnter(collision.collider);
					return;
				}
			}

			// A disabled lance still picks up donuts but hits nobody.
			if (!m_LanceEnabled)
			{
				return;
			}

			// Another lance: the hit counts as a lance hit, for the other lance's owner.
			bool hitLance = false;
			ServerPlayer otherPlayer = null;
			PsychoLance otherLance = collision.collider.GetComponentInParent<PsychoLance>();
			if (otherLance != null)
			{
				if (otherLance == this)
				{
					return;
				}

				hitLance = true;
				otherPlayer = otherLance.Owner;
			}
			else
			{
				otherPlayer = collision.collider.GetComponentInParent<ServerPlayer>();
			}

			if (otherPlayer == null || otherPlayer == m_Owner)
			{
				return;
			}

			if (!IsTipContact(contact))
			{
				return;
			}

			float impactMagnitude = collision.relativeVelocity.magnitude;

			if (m_IsFinal)
			{
				HitFinalPlayer(otherPlayer as FinalPlayer, contact, impactMagnitude, hitLance);
			}
			else if (m_PsychoOwner != null)
			{
				PsychoPlayer otherPsychoPlayer = otherPlayer as PsychoPlayer;
				if (otherPsychoPlayer != null)
				{
					RaiseSlowMoIfDramatic(otherPsychoPlayer, impactMagnitude, hitLance);
					m_PsychoOwner.HitOtherPlayer(otherPsychoPlayer, contact, impactMagnitude, hitLance);
				}
			}
		}

		/// <summary>
		/// A fast lance hit on a player's body slows time down for a moment; with
		/// SlowMoOnlyOnValuableDonut only when the player hit carries the valuable donut.
		/// </summary>
		private void RaiseSlowMoIfDramatic(PsychoPlayer otherPlayer, float impactMagnitude, bool hitLance)
		{
			if (hitLance || m_PsychoOwner.CurrentState != PsychoPlayer.EPlayerState.FREE_MOVING)
			{
				return;
			}

			if (impactMagnitude < PsychoRules.Instance.SlowMoVelocityThreshold)
			{
				return;
			}

			if (PsychoRules.Instance.SlowMoOnlyOnValuableDonut && !otherPlayer.HasValuableDonut())
			{
				return;
			}

			KNEvents.Instance.Raise(new PsychoSlowMoManager.EnterSlowMo());
		}

		/// <summary>
		/// Without tip colliders set, every lance collider counts as the tip.
		/// </summary>
		private bool IsTipContact(ContactPoint contact)
		{
			if (m_TipColliders.Length == 0)
			{
				return true;
			}

			for (int i = 0; i < m_TipColliders.Length; i++)
			{
				if (m_TipColliders[i] != null && (m_TipColliders[i] == contact.thisCollider || m_TipColliders[i] == contact.otherCollider))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The final's lance: the other player is pushed away from the owner, harder during a power
		/// move, and the owner is knocked back a little. A lance against a lance only shakes the
		/// camera.
		/// </summary>
		private void HitFinalPlayer(FinalPlayer otherPlayer, ContactPoint contact, float impactMagnitude, bool hitLance)
		{
			if (otherPlayer == null || m_FinalOwner == null)
			{
				return;
			}

			if (Time.time - m_LastHitTimeStamp < m_HitInterval)
			{
				return;
			}

			m_LastHitTimeStamp = Time.time;

			FinalRules rules = FinalRules.Instance;

			KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera()
			{
				duration = rules.PlayerImpactShakeDuration,
				intensity = Mathf.Clamp01(impactMagnitude / rules.PlayerCollisionMagnitudeThreshold) * 0.1f
			});

			if (hitLance)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_ALMOST_HIT);
				return;
			}

			Vector3 direction = otherPlayer.cachedTransform.position - m_FinalOwner.cachedTransform.position;
			direction.y = 0f;
			direction = direction.sqrMagnitude > 0f ? direction.normalized : cachedTransform.forward;

			float force = m_IsInPowerMove ? rules.LancePowerImpactForce : rules.LanceImpactForce;

			otherPlayer.ApplyHit(direction * force, contact.point, AudioList.Sounds.PSYCHO_PLAYER_HIT);
			m_FinalOwner.ApplyHit(-direction * rules.KnockbackForce, m_FinalOwner.cachedTransform.position, AudioList.Sounds.NONE, ParticleList.ParticleSystems.NONE, false);
		}

		#endregion // Collisions
	}
}
