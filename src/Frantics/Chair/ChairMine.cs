/*
 * A springboard mine that throws the first eligible player upward and then removes itself. The
 * first ChairPlayer to touch it has its vertical velocity replaced by the explosion force, unless
 * the player is already exploding or has the HoverChair or FuseCutter boost. The mine then plays
 * its animation and sounds, raises MineExploded with that player, marks the player as exploding
 * and destroys itself five seconds later. m_HasTriggered blocks further launches during that
 * delay.
 */
using UnityEngine;


namespace Frantics.Chair {
	public class ChairMine : GalvoNor.BaseGameObject {

		[SerializeField] private ParticleList.ParticleSystems m_ExplosionParticlesId = ParticleList.ParticleSystems.PRT_IMP_MINE;
		[SerializeField] private float m_ExplosionForce = 10.0f;
		[SerializeField] private float m_ExplosionRadius = 2.0f;
		[SerializeField] private float m_UpwardsModifier = 0.5f;
		[SerializeField] private ParticleSystem m_ExplosionParticles;
		[SerializeField] private Animator m_SpringboardAnimator;

		private bool m_HasTriggered;


		protected override void Awake() {
			base.Awake();
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			// Raised on destroy only if the mine was cleared without triggering, so that
			// listeners remove the mine exactly once. Player is null because nobody set it off.
			if( !m_HasTriggered ) {
				GalvoNor.KNEvents.Instance.Raise( new MineExploded { Mine = this, Player = null } );
			}
		}

		private void OnTriggerEnter( Collider other ) {
			if( m_HasTriggered == true ) {
				return;
			}

			var chairPlayer = other.GetComponent<ChairPlayer>();
			if( chairPlayer != null && !chairPlayer.IsExploding ) {
				// Players with either boost pass over the mine without triggering it, and the mine
				// stays armed.
				if ( chairPlayer.HasTypeOfBoost(Boosts.BoostType.HoverChair) || chairPlayer.HasTypeOfBoost(Boosts.BoostType.FuseCutter))
				{
					return;
				}
				
				Vector3 vel = chairPlayer.cachedRigidbody.velocity;
				// Only y is replaced; the player's horizontal speed is kept.
				vel.y = m_ExplosionForce; // override the upwards force
				chairPlayer.cachedRigidbody.velocity = vel;
				m_SpringboardAnimator.SetTrigger( "Spring" );
				GalvoNor.KNEvents.Instance.Raise( new MineExploded { Mine = this, Player = chairPlayer } );
				
				AudioHelper.PlayAvatarAudio( AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, chairPlayer.AvatarInfo.AvatarID, false );
				AudioHelper.PlayAudio( AudioList.Sounds.GEN_BOING );

				m_HasTriggered = true;
				chairPlayer.IsExploding = true;
				// The five-second delay leaves time for the springboard animation. The flag set
				// just before stops other players from triggering the mine meanwhile.
				Destroy( gameObject, 5.0f );
			}
		}

		/// <summary>
		/// Red shows the explosion radius and green the capsule collider's radius, which is the
		/// actual trigger reach.
		/// </summary>
		private void OnDrawGizmos() {
			Color c = Color.red;
			c.a = 0.5f;
			Gizmos.color = c;
			Gizmos.DrawSphere( transform.position, m_ExplosionRadius );
			c = Color.green;
			c.a = 0.5f;
			Gizmos.color = c;
			Gizmos.DrawSphere( transform.position, GetComponent<CapsuleCollider>().radius );
		}
	}
}
