/*
 * Kills players who touch the box while it is deadly; collision enter and every collision stay run
 * the same check. The check ignores colliders not tagged Player, players who are finished, in
 * preround, already dead or invulnerable. For any other player it may start slow motion and then
 * raises FlapPlayerKilledEvent with the player's Guid. FlapAttachToCamera switches deadliness on
 * and off through SetDeadly.
 */
using System;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Flap
{
  public class FlapDeathBox : BaseGameObject, IFlapSceneContextInjector
  {
    public FlapSceneContext FlapSceneContext { get; set; }

    /// <summary>
    /// Starts deadly; FlapAttachToCamera's Awake and Deactivate switch it off.
    /// </summary>
    private bool m_IsDeadly = true;

    protected override void Awake()
    {
      base.Awake();
      this.Inject( gameObject );
    }

    private void OnCollisionEnter( Collision collision )
    {
      if( !m_IsDeadly )
      {
        return;
      }

      EvaluateCollision( collision );
    }

    private void OnCollisionStay( Collision collision )
    {
      if( !m_IsDeadly )
      {
        return;
      }

      // Because stay also runs the check, a player who is already touching when the box turns
      // deadly is caught. The event is raised again on each stay callback until one of the
      // exclusions applies.
      EvaluateCollision( collision );
    }

    private void EvaluateCollision( Collision collision )
    {
      Collider collider = collision.collider;
      if( collider.tag != "Player" )
      {
        return;
      }

      FlapPlayer player = collider.GetComponent<FlapPlayer>();
      if( !player )
      {
        D.GameError( "Collided with 'Player' tag object that does not have FlapPlayer!", null );
        return;
      }

      if( player.IsInState( FlapPlayer.EPlayerState.FINISHED ) 
        || player.IsInState( FlapPlayer.EPlayerState.PREROUND ) 
        || player.IsInState( FlapPlayer.EPlayerState.DEAD )
        || player.Invulnerable )
      {
        return;
      }

      // In a tutorial, slow motion is skipped for a player with one life or fewer left. Otherwise
      // it runs whenever DeathSlowMoDuration is positive.
      if( !FlapSceneContext.Config.IsTutorial || player.GetLivesLeft() > 1 )
      {
        if( FlapRules.Instance.DeathSlowMoDuration > 0 )
        {
          TimeManager.Instance.StartSlowMo( FlapRules.Instance.DeathSlowMoTimeScale, FlapRules.Instance.DeathSlowMoDuration );
        }
      }

      KNEvents.Instance.Raise( new FlapPlayerKilledEvent()
      {
        PlayerGUID = player.PlayerData.Guid
      } );
    }

    public void SetDeadly( bool deadly )
    {
      m_IsDeadly = deadly;
    }

    public bool IsDeadly()
    {
      return m_IsDeadly;
    }
  }
}
