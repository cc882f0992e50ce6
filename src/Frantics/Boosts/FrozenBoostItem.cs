/*
 * Boost item that encases the player in ice and melts over its duration. While it is attached, a
 * melting particle effect plays under the scalable part, and Update shrinks that part according to
 * the elapsed share of m_Timer. Detaching always destroys the item, stops the melting effect and
 * plays a break effect at the item's position.
 */
using Frantics.Particles;
using UnityEngine;

namespace Frantics.Boosts
{
	public class FrozenBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.Frozen;
			}
		}

		#region Unity Inspector And Shown Variables

		[SerializeField]
		private Transform m_ScaleablePart;
		[SerializeField]
		private bool m_ScaleDownWhenMelting;
		[SerializeField]
		private AnimationCurve m_XZScaleCurve;

		#endregion

		private FranticsParticleSystem m_MeltingParticles;

		[SerializeField]
		private ParticleList.ParticleSystems m_MeltingParticlesEffect = ParticleList.ParticleSystems.PRT_VOL_ICECUBE_MELTING;

		[SerializeField]
		private ParticleList.ParticleSystems m_MeltedParticlesEffect = ParticleList.ParticleSystems.PRT_OMNI_ICECUBE_BREAK;

		#region EventFunctions

		protected override void OnEnable()
		{
			base.OnEnable();
			// Restores full size on enable, because Update leaves the part scaled down.
			m_ScaleablePart.localScale = Vector3.one;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if( m_MeltingParticles != null )
			{
				m_MeltingParticles.StopParticleSystem();
			}
		}

		#endregion

		public override void AttachedToPlayer( Frantics.PlayerComponents.ServerPlayer player, bool resetTimer = true )
		{
			base.AttachedToPlayer(player, resetTimer);
			m_MeltingParticles = ParticleHelper.PlayParticleSystem( m_MeltingParticlesEffect, Vector3.zero, Vector3.up, -1f, true, m_ScaleablePart );
		}

		public override void DetachedFromPlayer( bool destroySelf = false )
		{
			// Passes true whatever destroySelf is; Unity delays Destroy until the end of the
			// frame, so the lines below still run.
			base.DetachedFromPlayer( true );

			if( m_MeltingParticles != null )
			{
				m_MeltingParticles.StopParticleSystem();
			}

			ParticleHelper.PlayParticleSystem( m_MeltedParticlesEffect, cachedTransform.position, Vector3.up, 3f, false, null );
		}

		protected override void Update()
		{
			base.Update();

			if( m_ScaleablePart != null && m_ScaleDownWhenMelting && IsAttached && m_DurationOfEffect != 0.0f && ShouldCountdown() )
			{
				// Example: a duration of 10 with the timer at 2.5 gives lerp 0.75, so the height
				// is 0.75 and the width comes from the curve at 0.75; the lower clamp keeps the
				// scale above zero.
				float lerp = Mathf.Clamp( 1f - ( m_Timer / m_DurationOfEffect ), 0.0001f, 1f );
				float xzScale = m_XZScaleCurve.Evaluate( lerp );
				m_ScaleablePart.localScale = new Vector3( xzScale, lerp, xzScale );
			}
		}
	}
}
