/*
 * A final-game player whose action fires a cone-shaped shot. When the shot cooldown has passed and
 * the bike gun boost item is present and active, it gathers nearby colliders with a non-allocating
 * sphere overlap and pushes every vulnerable other FinalPlayer inside the cone away from it. The
 * push weakens with distance. The shot then restarts the cooldown. A spread particle object,
 * tinted with the player's UI colour and set to the cone angle, is created at initialization and
 * shown only while free moving with the cooldown elapsed.
 */
using UnityEngine;

namespace Frantics.Final
{
	using Boosts;

    public class FP_Bike_Banana : FinalPlayer
    {
        [Header("Gun")]
        [SerializeField]
        GameObject m_GunSpreadParticlesPrefab;
        [SerializeField]
        Vector3 m_Offset;
        [SerializeField]
        float m_Angle;
		[SerializeField]
		float m_Force;

		float m_ShootTimer;
		Collider[] m_OverlapColliders;

		GameObject m_GunSpreadParticles;

		/// <summary>
		/// Re-queried through FindBoost on every read instead of cached; the shooting check tests
		/// it for null before using it.
		/// </summary>
		FinalBikeBoostItem BikeBoostItem { get{ return (FinalBikeBoostItem)FindBoost(BoostType.Bike_Gun_FinalGame); } }

        protected override void Awake()
        {
            base.Awake();
            // Fixed buffer for OverlapSphereNonAlloc; when more than 50 colliders overlap the
            // sphere, the extra ones are not reported for that shot.
            m_OverlapColliders = new Collider[50];   
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
			m_GunSpreadParticles = Instantiate(m_GunSpreadParticlesPrefab, VisualsRoot);
			m_GunSpreadParticles.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			m_GunSpreadParticles.transform.localRotation = Quaternion.identity;

			foreach(var particleSystem in m_GunSpreadParticles.GetComponentsInChildren<ParticleSystem>(true))
			{
				var shape = particleSystem.shape;
				// Setting the cone to m_Angle makes the visible spread match the hit test below,
				// which accepts targets within m_Angle degrees of forward.
				shape.angle = m_Angle;
                var main = particleSystem.main;
                main.startColor = (ParticleSystem.MinMaxGradient)PlayerData.UIColor;
			}

			// Starts hidden; OnFreeMovingUpdate shows it once the cooldown has passed.
			m_GunSpreadParticles.SetActive(false);
        }

        protected override void SpecificFinalAction()
        {
            // Runs before the early returns, so braking still works while invulnerable, airborne
            // or not free moving.
            CheckForButtonPressBrakes();

            if (IsInvulnerable)
                return;

            if (CurrentState != EPlayerState.FREE_MOVING || !m_IsStandingOnGround)
                return;

            if (Time.time > m_ShootTimer && BikeBoostItem && BikeBoostItem.gameObject.activeSelf)
            {
                // The mask selects every layer except Default.
                int collisions = Physics.OverlapSphereNonAlloc(transform.position, FinalRules.Instance.GunRange, m_OverlapColliders, ~LayerMask.GetMask("Default"));
                for (int i = 0; i < collisions; ++i )
                {
                    Rigidbody rb = m_OverlapColliders[i].GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        FinalPlayer player = rb.GetComponent<FinalPlayer>();
                        if (player != null && player != this && !player.IsInvulnerable)
                        {
                            
                            //calculate the angle between the shooting direction and the direction to the collided player - if the angle is small enough, apply force
                            var shootingDir = cachedTransform.forward;
                            shootingDir.y = 0.0f;
                            // Flattening both directions to the ground plane means height
                            // differences and the bike's pitch don't affect the cone test.
                            shootingDir.Normalize();

                            Vector3 heading = rb.position - cachedTransform.position;
                            // Distance is measured before flattening, so it includes any vertical
                            // gap and drives the falloff.
                            float distance = heading.magnitude;

                            heading.y = 0.0f;
                            heading.Normalize();

                            float angle = Vector3.Angle(shootingDir, heading);
                            if (angle < m_Angle)
                            {
                                // Example: with GunRange 10 and a target 5 away, the falloff curve
                                // is sampled at 0.5 and the impulse is heading times GunForceCoef
                                // times that sample.
                                player.ApplyHit(heading * FinalRules.Instance.GunForceCoef * FinalRules.Instance.GunRangeDiminish.Evaluate(distance / FinalRules.Instance.GunRange), rb.position, AudioList.Sounds.GEN_HIT);
                            }
                        }
                    }
                }

                // The shot, cooldown, effect and sound happen whether or not any player was hit.
                BikeBoostItem.Shoot();
                m_ShootTimer = Time.time + Final.FinalRules.GunResetDuration;
                ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_CONFETTISHOT, BikeBoostItem.transform.position + m_Offset, transform.forward);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_GUNSHOT);
            }
        }

		protected override void OnFreeMovingUpdate()
		{
			base.OnFreeMovingUpdate();

			// Visible exactly while the gun is ready to fire.
			m_GunSpreadParticles.SetActive(Time.time > m_ShootTimer);
		}

		protected override void OnFreeMovingExit(GalvoNor.FSMState to)
		{
			base.OnFreeMovingExit(to);

			// Hidden when leaving free movement, since the update above no longer runs.
			m_GunSpreadParticles.SetActive(false);
		}
    }
}
