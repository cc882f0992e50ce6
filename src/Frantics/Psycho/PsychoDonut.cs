using DG.Tweening;
using GalvoNor;
using UnityEngine;

namespace Frantics.Psycho
{
	/// <summary>
	/// A donut of the Psycho arena, rented from the PsychoPoolManager. Loose, it rolls on the floor
	/// and is kept in the arena by the bounds manager; collected, it sits on its player's lance.
	/// A valuable donut is worth more at the end of the round; an explosive one looks like a
	/// regular donut while it is hidden and, when the round ends, explodes and takes its carrier
	/// with it.
	/// </summary>
	public class PsychoDonut : BaseGameObject, IPsychoSceneContextInjector
	{
		#region Types

		public enum EDonutType
		{
			REGULAR,
			VALUABLE,
			EXPLOSIVE,
		}

		#endregion // Types

		#region Variables

		[SerializeField]
		private EDonutType m_DonutType = EDonutType.REGULAR;

		/// <summary>
		/// Shown while an explosive donut is revealed.
		/// </summary>
		[SerializeField]
		private GameObject m_RevealedVisual;

		/// <summary>
		/// The regular look an explosive donut wears while it is hidden.
		/// </summary>
		[SerializeField]
		private GameObject m_HiddenVisual;

		[SerializeField]
		private ParticleList.ParticleSystems m_ExplosionParticle = ParticleList.ParticleSystems.PRT_OMNI_EXPLOSION_TOONY;

		[SerializeField]
		private ParticleList.ParticleSystems m_PickupParticle = ParticleList.ParticleSystems.PRT_IMP_DONUTPICKUP;

		private PsychoPlayer m_Player;
		private bool m_IsRevealed = true;
		private Vector3 m_StartScale = Vector3.one;
		private bool m_StartScaleRead;
		private Tween m_PulsateTween;

		#endregion // Variables

		#region Getters/Setters

		public PsychoSceneContext PsychoSceneContext { get; set; }

		/// <summary>
		/// The player carrying this donut; null while it is loose.
		/// </summary>
		public PsychoPlayer Player
		{
			get { return m_Player; }
		}

		public bool IsValuable
		{
			get { return m_DonutType == EDonutType.VALUABLE; }
		}

		public bool IsExplosive
		{
			get { return m_DonutType == EDonutType.EXPLOSIVE; }
		}

		public bool IsRevealed
		{
			get { return m_IsRevealed; }
		}

		#endregion // Getters/Setters

		#region Init

		protected override void Awake()
		{
			base.Awake();

			// Dependency Injection
			this.Inject(gameObject);

			ReadStartScale();
		}

		private void ReadStartScale()
		{
			if (!m_StartScaleRead)
			{
				m_StartScaleRead = true;
				m_StartScale = cachedTransform.localScale;
			}
		}

		/// <summary>
		/// Called by the spawner right after renting: the donut starts loose, at rest and kept in
		/// the arena.
		/// </summary>
		public void OnSpawned()
		{
			ReadStartScale();
			StopPulsate();

			m_Player = null;
			cachedTransform.localScale = m_StartScale;

			cachedRigidbody.isKinematic = false;
			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;

			SetRevealed(true);

			KNEvents.Instance.Raise(new PsychoBoundsManager.KeepObjectInBounds() { objTransform = cachedTransform });
		}

		#endregion // Init

		#region Collect / Release

		/// <summary>
		/// Puts the donut on the player's lance. A donut handed over from another player counts as
		/// transferred; a forced collect ignores the lance's capacity (the explosive donut is always
		/// taken).
		/// </summary>
		public void CollectedByPlayer(PsychoPlayer player, bool transferred, bool forceCollect)
		{
			if (!forceCollect && player.NumDonuts >= player.GetCurrentActiveLanceSettings().MaxDonutsOnLance)
			{
				return;
			}

			m_Player = player;

			KNEvents.Instance.Raise(new PsychoBoundsManager.StopKeepObjectInBounds() { objTransform = cachedTransform });

			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;
			cachedRigidbody.isKinematic = true;

			player.AddToCollectedDonuts(this);

			AudioHelper.PlayAudio(transferred ? AudioList.Sounds.PSYCHO_DONUT_TRANSFER : AudioList.Sounds.PSYCHO_DONUT_PICKUP);
			ParticleHelper.PlayParticleSystem(m_PickupParticle, cachedTransform.position, Vector3.up, 2f, false, null, false);

			if (IsExplosive && PsychoRules.Instance.PulsateBombDonutWhenCarried)
			{
				Pulsate(-1);
			}

			if (PsychoSceneContext.Config.IsTutorial)
			{
				if (IsExplosive)
				{
					PsychoSceneContext.SpecificTutorial.PlayExplosiveAnimation();
				}
				else if (IsValuable)
				{
					PsychoSceneContext.SpecificTutorial.PlayValuableAnimation();
				}
			}
		}

		/// <summary>
		/// Drops the donut off its lance with a small push in a random direction. The player has
		/// already moved it under the scene root.
		/// </summary>
		public void Release(bool keepInBounds)
		{
			m_Player = null;

			StopPulsate();
			cachedTransform.localScale = m_StartScale;

			cachedRigidbody.isKinematic = false;

			Vector2 direction = Random.insideUnitCircle.normalized;
			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.AddForce(new Vector3(direction.x, 1f, direction.y) * PsychoRules.Instance.DonutReleaseForce, ForceMode.Impulse);

			if (keepInBounds)
			{
				KNEvents.Instance.Raise(new PsychoBoundsManager.KeepObjectInBounds() { objTransform = cachedTransform });
			}
			else
			{
				KNEvents.Instance.Raise(new PsychoBoundsManager.StopKeepObjectInBounds() { objTransform = cachedTransform });
			}

			AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_DONUT_LOST);
		}

		private void FixedUpdate()
		{
			if (m_Player != null || cachedRigidbody.isKinematic)
			{
				return;
			}

			// Loose donuts never fly faster than the rules allow.
			float maxSpeed = PsychoRules.Instance.DonutMaxSpeed;
			if (cachedRigidbody.velocity.sqrMagnitude > maxSpeed * maxSpeed)
			{
				cachedRigidbody.velocity = cachedRigidbody.velocity.normalized * maxSpeed;
			}
		}

		#endregion // Collect / Release

		#region Reveal / Pulsate

		/// <summary>
		/// Only an explosive donut has a hidden look; the others are always revealed.
		/// </summary>
		public void SetRevealed(bool revealed)
		{
			if (!IsExplosive)
			{
				revealed = true;
			}

			m_IsRevealed = revealed;

			if (m_RevealedVisual != null)
			{
				m_RevealedVisual.SetActive(revealed);
			}

			if (m_HiddenVisual != null)
			{
				m_HiddenVisual.SetActive(!revealed);
			}
		}

		/// <summary>
		/// Scales the donut up to DonutPulsateSize and back, the given number of times (-1 keeps
		/// pulsating until stopped).
		/// </summary>
		public void Pulsate(int times)
		{
			StopPulsate();

			int loops = times < 0 ? -1 : times * 2;
			m_PulsateTween = cachedTransform.DOScale(m_StartScale * PsychoRules.Instance.DonutPulsateSize, PsychoRules.Instance.DonutPulsateDuration * 0.5f).SetLoops(loops, LoopType.Yoyo);
		}

		public void StopPulsate()
		{
			if (m_PulsateTween != null)
			{
				m_PulsateTween.Kill();
				m_PulsateTween = null;
			}
		}

		#endregion // Reveal / Pulsate

		#region Explode

		/// <summary>
		/// Blows the donut up and sends it back to its pool; its carrier drops every donut and is
		/// killed. A carrier with the defuse kit cuts the fuse instead: the donut stays on the lance
		/// as a plain donut. Returns the player that was killed, or null.
		/// </summary>
		public PsychoPlayer Explode()
		{
			PsychoPlayer victim = m_Player;

			SetRevealed(true);
			StopPulsate();
			cachedTransform.localScale = m_StartScale;

			if (victim != null && victim.HasDefuseKit)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_ALMOST_HIT);
				return null;
			}

			ParticleHelper.PlayParticleSystem(m_ExplosionParticle, cachedTransform.position, Vector3.up, 3f, false, null, false);
			AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_DONUT_EXPLOSION);

			KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
			{
				duration = PsychoRules.Instance.PlayerImpactShakeDuration,
				intensity = PsychoRules.Instance.PlayerImpactShakeIntensity
			});

			if (victim != null)
			{
				// Every donut of the victim, this one included, falls off; the victim scores
				// nothing this round.
				victim.ReleaseAllDonuts(false);
				KNEvents.Instance.Raise(new PsychoBoundsManager.StopKeepObjectInBounds() { objTransform = victim.cachedTransform });
				victim.Kill();
			}

			ReturnToPool();

			return victim;
		}

		/// <summary>
		/// Hands the donut back to the pool. A donut still on a lance makes its carrier drop all of
		/// its donuts first, so no lance keeps a pooled donut (removing the practice donuts).
		/// </summary>
		public void ReturnToPool()
		{
			StopPulsate();

			if (m_Player != null && m_Player.HasDonut(this))
			{
				m_Player.ReleaseAllDonuts(false);
			}

			m_Player = null;
			cachedTransform.localScale = m_StartScale;

			KNEvents.Instance.Raise(new PsychoBoundsManager.StopKeepObjectInBounds() { objTransform = cachedTransform });

			PsychoSceneContext.PoolManager.ReturnDonut(this);
		}

		#endregion // Explode
	}
}
