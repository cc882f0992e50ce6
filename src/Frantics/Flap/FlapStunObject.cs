/*
 * Makes a physics object stun any FlapPlayer it hits while moving faster than m_SpeedThreshold,
 * crediting the hit to the activating player if one is set. On enable it spawns the configured
 * effect, parents it to itself and hides it. FixedUpdate then shows the effect only while the
 * object is over the threshold and resets the smoke trail each time it reappears. A ground-hit
 * sound plays on the first contact with a Ground-tagged object.
 */
using UnityEngine;
using GalvoNor;
using Frantics.Particles;
using Frantics.PlayerComponents;

namespace Frantics.Flap
{
  public class FlapStunObject : BaseGameObject
  {
    [SerializeField]
    private float m_SpeedThreshold;
    [SerializeField]
    private AudioList.Sounds m_SoundOnGroundHit;
    private bool m_DidPlayGroundHitSound;

    private FranticsParticleSystem m_Particles;
    private SmokeTrail m_ParticlesSmokeTrail;

    [SerializeField]
    private ServerPlayer m_ActivatedPlayer;

    [SerializeField]
    private ParticleList.ParticleSystems m_StunActiveEffect = ParticleList.ParticleSystems.PRT_DIR_SPEEDTRAIL;

    protected override void OnEnable()
    {
      base.OnEnable();

      if( m_StunActiveEffect != ParticleList.ParticleSystems.NONE )
      {
        // The result is checked below, so NONE or a null return leaves the object without an
        // effect.
        m_Particles = ParticleHelper.PlayParticleSystem( m_StunActiveEffect, cachedTransform.position, Vector3.up );
      }

      if( m_Particles != null )
      {
        // Parenting at zero local position keeps the effect on the object. It starts hidden until
        // FixedUpdate finds the object over the speed threshold.
        m_Particles.cachedTransform.parent = cachedTransform;
        m_Particles.cachedTransform.localPosition = Vector3.zero;
        m_Particles.cachedGameObject.SetActive( false );
        m_ParticlesSmokeTrail = m_Particles.cachedGameObject.GetComponentInChildren<SmokeTrail>( true );
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      if( m_Particles != null )
      {
        // Stops the effect that OnEnable parented to this object.
        ParticleHelper.StopParticleSystem( m_Particles );
      }
    }

    /// <summary>
    /// Collision detecion used for activating stun when on the windball
    /// </summary>
    /// <param name="other">Other</param>
    private void OnCollisionEnter( Collision other )
    {
      // Comparing squared magnitudes avoids a square root. For example, a threshold of 5 compares
      // against 25, so a velocity of (3, 4, 0), whose squared magnitude is exactly 25, does not
      // stun.
      if( cachedRigidbody.velocity.sqrMagnitude > m_SpeedThreshold * m_SpeedThreshold )
      {
        FlapPlayer otherPlayer = other.gameObject.GetComponent<FlapPlayer>();

        if( otherPlayer != null )
        {
          otherPlayer.Stun();

          if( m_ActivatedPlayer )
          {
            otherPlayer.AddToEnemyStat( m_ActivatedPlayer.PlayerData.Guid, 1f );
          }
        }
      }

      // Nothing clears this flag, so the ground sound plays at most once per instance, even across
      // re-enables.
      if( other.gameObject.CompareTag( "Ground" ) && m_SoundOnGroundHit != AudioList.Sounds.NONE && !m_DidPlayGroundHitSound )
      {
        m_DidPlayGroundHitSound = true;
        AudioHelper.PlayAudio( m_SoundOnGroundHit );
      }
    }

    /// <summary>
    /// Updated
    /// </summary>
    private void FixedUpdate()
    {
      if( m_Particles != null )
      {
        bool wasActive = m_Particles.cachedGameObject.activeInHierarchy;

        m_Particles.cachedGameObject.SetActive( cachedRigidbody.velocity.sqrMagnitude > m_SpeedThreshold * m_SpeedThreshold );

        // The trail is reset only on a change from hidden to shown, not on every frame it is
        // visible.
        if( !wasActive && m_Particles.cachedGameObject.activeInHierarchy && m_ParticlesSmokeTrail != null )
        {
          m_ParticlesSmokeTrail.Reset();
        }
      }
    }

    /// <summary>
    /// Sets the activated player
    /// </summary>
    /// <param name="player">Player</param>
    public void SetActivatedPlayer( ServerPlayer player )
    {
      // Only the first non-null player is kept, whether it was serialized or assigned here; later
      // calls are ignored.
      if( m_ActivatedPlayer == null )
      {
        m_ActivatedPlayer = player;
      }
    }
  }
}
