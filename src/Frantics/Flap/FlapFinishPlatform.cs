/*
 * Records players who cross the finish trigger. Each Player-tagged FlapPlayer that enters while
 * FLYING or LANDED takes the next slot from m_Positions in arrival order. Any FinishLineBreaker on
 * this object is forced, and a FlapPlayerFinishedLevel event carries the player's Guid and slot
 * position. The finish-line sound plays only for the first arrival, and getters expose the
 * confetti point, the camera point and the first slot.
 */
using System;
using GalvoNor;
using UnityEngine;

namespace Frantics.Flap
{
  /// <summary>
  /// Trigger at end of the level that is used for gathering finishing results
  /// </summary>
  public class FlapFinishPlatform : BaseGameObject
  {
    [SerializeField]
    private Transform m_ConfettiPoint;
    [SerializeField]
    private Transform m_FinishCameraPosition;

    [SerializeField]
    private Transform[] m_Positions = new Transform[ 4 ];

    /// <summary>
    /// Counts accepted arrivals and is the index of the next free slot. Nothing in this class
    /// resets it, so it keeps counting for the whole lifetime of the object.
    /// </summary>
    private int m_TriggeredPlayerCount;

    /// <summary>
    /// Invokes event if certain player has reached finish line as one of the first 4 players
    /// </summary>
    /// <param name="other">Other</param>
    private void OnTriggerEnter( Collider other )
    {
      if( other.tag != "Player" )
      {
        return;
      }

      FlapPlayer player = other.GetComponent<FlapPlayer>();
      if( !player )
      {
        D.GameError( "Collided with 'Player' tag object that does not have FlapPlayer!", null );
        return;
      }

      // Players in any other state are ignored and do not use up a slot.
      if( player.IsInState( FlapPlayer.EPlayerState.FLYING ) || player.IsInState( FlapPlayer.EPlayerState.LANDED ) )
      {
        FinishLineBreaker finishLineBreaker = GetComponent<FinishLineBreaker>();
        if( finishLineBreaker != null )
        {
          finishLineBreaker.ForceTrigger( player.cachedTransform );
        }

        KNEvents.Instance.Raise( new FlapPlayerFinishedLevel() { PlayerGUID = player.PlayerData.Guid, Position = m_Positions[ m_TriggeredPlayerCount ].position } );
        // The count is incremented after the event is raised, so the first finisher gets
        // m_Positions[0], the same transform that GetFirstPlayerPosition returns.
        ++m_TriggeredPlayerCount;

        if( m_TriggeredPlayerCount == 1 )
        {
          AudioHelper.PlayAudio( AudioList.Sounds.FLAP_FINISHLINE );
        }
      }
    }

    public Transform GetConfettiPoint()
    {
      return m_ConfettiPoint;
    }

    public Transform GetFinishCameraPosition()
    {
      return m_FinishCameraPosition;
    }

    public Transform GetFirstPlayerPosition()
    {
      return m_Positions[ 0 ];
    }
  }
}
