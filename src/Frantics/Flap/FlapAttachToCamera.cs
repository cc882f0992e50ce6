/*
 * Keeps four boundary boxes at the camera's viewport edges (left, right, top and bottom) and
 * decides which of them kill players and which only block them. While active, each Update takes
 * this transform's movement since the previous frame as the travel direction. UpdateDeathBoxes
 * reads the active death-box settings. Depending on those settings it disables all boxes, makes
 * all of them deadly, follows per-side flags, or turns the BlockBoxCount boxes best aligned with
 * travel into non-deadly blockers. SetBoxPosition then snaps or lerps each box to its viewport
 * edge, and IsAnyPlayerInPushZone reports a living player beyond the push buffer on any non-deadly
 * side.
 */
using System;
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Flap
{
  public class FlapAttachToCamera : BaseGameObject, IFlapSceneContextInjector
  {
    /// <summary>
    /// These indices must match the order of refAxises in GetClosestsDirections (left, right, up,
    /// down), so that a sorted axis id selects the matching box.
    /// </summary>
    const int LEFT = 0;
    const int RIGHT = 1;
    const int TOP = 2;
    const int BOTTOM = 3;

    [SerializeField, Header("Death boxes")]
    private FlapDeathBox m_LeftDeathBox;
    [SerializeField]
    private FlapDeathBox m_RightDeathBox;
    [SerializeField]
    private FlapDeathBox m_TopDeathBox;
    [SerializeField]
    private FlapDeathBox m_BottomDeathBox;

    /// <summary>
    /// Holds the four serialized boxes in LEFT, RIGHT, TOP, BOTTOM order so they can be handled by
    /// index. It is built in Awake, so the other methods need Awake to have run.
    /// </summary>
    private FlapDeathBox[] m_DeathBoxes;

    /// <summary>
    /// This is refreshed even while the object is inactive, so the first active frame measures
    /// movement from a current position rather than a stale one.
    /// </summary>
    private Vector3 m_LastPos;

    public FlapSceneContext FlapSceneContext { get; set; }

    private bool m_IsActive;

    /// <summary>
    /// Records whether the previous UpdateDeathBoxes call had the boxes disabled, so that
    /// re-enabling them snaps the boxes straight into place instead of lerping from where they were
    /// left.
    /// </summary>
    private bool m_DeathBoxesWasDisabled;

    protected override void Awake()
    {
      base.Awake();

      this.Inject( gameObject );

      m_DeathBoxes = new FlapDeathBox[ 4 ];

      m_DeathBoxes[ LEFT ] = m_LeftDeathBox;
      m_DeathBoxes[ RIGHT ] = m_RightDeathBox;
      m_DeathBoxes[ TOP ] = m_TopDeathBox;
      m_DeathBoxes[ BOTTOM ] = m_BottomDeathBox;

      // Starts with every box non-deadly; the boxes are not moved until Activate is called.
      Deactivate();
    }

    public void Activate()
    {
      // Snaps every box into position. Vector2.left only matters when BlockBoxCount is positive:
      // its dot product with the left axis is 1, so the left box is the first to become a blocker.
      UpdateDeathBoxes( Vector2.left, true );

      m_IsActive = true;
    }

    public void Deactivate()
    {
      for( int i = 0; i < m_DeathBoxes.Length; i++ )
      {
        m_DeathBoxes[ i ].SetDeadly( false );
      }

      m_IsActive = false;
    }

    private void Update()
    {
      if( m_IsActive )
      {
        Vector3 direction = cachedTransform.position - m_LastPos;
        // A frame without movement falls back to moving right. That becomes (-1, 0) below, so the
        // left box blocks first, the same as in Activate.
        if( direction == Vector3.zero )
        {
          direction = Vector3.right;
        }

        // X is negated but y is not. Travel to the right, (1, 0), becomes (-1, 0), which scores
        // highest against the left axis, so the trailing left box blocks. Travel up, (0, 1), stays
        // (0, 1), so the top box blocks.
        Vector2 moveDirection = new Vector2( -direction.x, direction.y );

        UpdateDeathBoxes( moveDirection.normalized );
      }

      m_LastPos = cachedTransform.position;
    }

    private void UpdateDeathBoxes( Vector2 moveDirection, bool snapToNewPosition = false )
    {
      Camera cam = Camera.main;

      // The settings are fetched on every call, so changes to TutorialSettings take effect on the
      // next frame.
      FlapRules.DeathBoxesSettings activeSettings = FlapRules.Instance.GetActiveDeathBoxesSettings( FlapSceneContext.TutorialSettings );

      if( !activeSettings.DisableDeathBoxes && m_DeathBoxesWasDisabled )
      {
        snapToNewPosition = true;
      }
      m_DeathBoxesWasDisabled = activeSettings.DisableDeathBoxes;


      for( int i = 0; i < m_DeathBoxes.Length; i++ )
      {
        // Disabling deactivates all four box objects regardless of mode. Deadliness and position
        // are then set per box by SetBoxPosition only while the boxes are enabled.
        m_DeathBoxes[ i ].cachedGameObject.SetActive( !activeSettings.DisableDeathBoxes );
      }

      if( !activeSettings.DisableDeathBoxes )
      {
        // Per-side flags take precedence over BlockBoxCount; each Use flag makes that box deadly
        // when true and a blocker when false.
        if( activeSettings.UseSpecificDeathBoxes )
        {
          SetBoxPosition( LEFT, cam, activeSettings.UseLeftDeathBox, snapToNewPosition );
          SetBoxPosition( RIGHT, cam, activeSettings.UseRightDeathBox, snapToNewPosition );
          SetBoxPosition( TOP, cam, activeSettings.UseTopDeathBox, snapToNewPosition );
          SetBoxPosition( BOTTOM, cam, activeSettings.UseBottomDeathBox, snapToNewPosition );
        }
        else if( activeSettings.BlockBoxCount == 0 )
        {
          // A BlockBoxCount of zero makes all four boxes deadly. A negative count matches no
          // branch, so the boxes keep their last position and deadliness.
          for( int i = 0; i < m_DeathBoxes.Length; i++ )
          {
            SetBoxPosition( i, cam, true, snapToNewPosition );
          }
        }
        else if( activeSettings.BlockBoxCount > 0 )
        {
          // Example with moveDirection (-0.6, 0.8) and a count of 2: the scores are left 0.6,
          // right -0.6, up 0.8 and down -0.8. The two best are up and left, so TOP and LEFT block
          // while RIGHT and BOTTOM stay deadly.
          List<int> closestDirections = GetClosestsDirections( moveDirection, activeSettings.BlockBoxCount );

          for( int i = 0; i < m_DeathBoxes.Length; i++ )
          {
            SetBoxPosition( i, cam, !closestDirections.Contains( i ), snapToNewPosition );
          }
        }
      }
    }

    /// <summary>
    /// Pairs a box index with its dot-product score so the two can be sorted together.
    /// </summary>
    struct SortingStruct
    {
      public int id;
      public float value;
    }

    /// <summary>
    /// Scores each axis by its dot product with moveDirection, sorts the scores from highest to
    /// lowest and returns the first closestDirectionsCount ids. List.Sort is not stable, so the
    /// winner between tied axes, for example on an exact diagonal, is not fixed.
    /// </summary>
    private List<int> GetClosestsDirections( Vector2 moveDirection, int closestDirectionsCount )
    {
      Vector2[] refAxises = new Vector2[] { Vector2.left, Vector2.right, Vector2.up, Vector2.down };
      List<SortingStruct> sortings = new List<SortingStruct>();

      for( int i = 0; i < refAxises.Length; i++ )
      {
        SortingStruct s = new SortingStruct();
        s.id = i;
        s.value = Vector2.Dot( moveDirection, refAxises[ i ] );
        sortings.Add( s );
      }

      sortings.Sort( ( s1, s2 ) => s2.value.CompareTo( s1.value ) );

      List<int> returnIds = new List<int>();

      for( int i = 0; i < closestDirectionsCount; i++ )
      {
        returnIds.Add( sortings[ i ].id );
      }

      return returnIds;
    }

    /// <summary>
    /// A deadly box sits at the DeathBoxViewportBuffer edge and a blocker at the
    /// BlockBoxViewportBuffer edge. The chosen edge value is paired with 0.5 on the other axis and
    /// converted to world space.
    /// </summary>
    private void SetBoxPosition( int id, Camera cam, bool isDeadly, bool snapToNewPosition )
    {
      FlapRules.DeathBoxesSettings activeSettings = FlapRules.Instance.GetActiveDeathBoxesSettings( FlapSceneContext.TutorialSettings );

      float axis = 0;
      m_DeathBoxes[ id ].SetDeadly( isDeadly );

      Vector3 newPos = Vector3.zero;
      switch( id )
      {
        case LEFT: //LEFT
          axis = isDeadly ? activeSettings.DeathBoxViewportBuffer.MinX : activeSettings.BlockBoxViewportBuffer.MinX;
          // The z argument of ViewportToWorldPoint is the distance in front of the camera; here
          // the camera's own world z is passed.
          newPos = cam.ViewportToWorldPoint( new Vector3( axis, 0.5f, cam.transform.position.z ) );
          break;
        case RIGHT: //RIGHT
          axis = isDeadly ? activeSettings.DeathBoxViewportBuffer.MaxX : activeSettings.BlockBoxViewportBuffer.MaxX;
          newPos = cam.ViewportToWorldPoint( new Vector3( axis, 0.5f, cam.transform.position.z ) );
          break;
        case TOP: //TOP
          axis = isDeadly ? activeSettings.DeathBoxViewportBuffer.MaxY : activeSettings.BlockBoxViewportBuffer.MaxY;
          newPos = cam.ViewportToWorldPoint( new Vector3( 0.5f, axis, cam.transform.position.z ) );
          break;
        case BOTTOM: //BOTTOM
          axis = isDeadly ? activeSettings.DeathBoxViewportBuffer.MinY : activeSettings.BlockBoxViewportBuffer.MinY;
          newPos = cam.ViewportToWorldPoint( new Vector3( 0.5f, axis, cam.transform.position.z ) );
          break;
      }

      if( snapToNewPosition )
      {
        m_DeathBoxes[ id ].cachedTransform.position = newPos;
      }
      else
      {
        // Each frame closes the fraction deltaTime * BoxesLerpSpeed of the remaining gap. For
        // example, a speed of 10 at 60 fps closes about a sixth of the gap. Vector3.Lerp clamps t,
        // so a factor of 1 or more lands the box exactly on its target.
        m_DeathBoxes[ id ].cachedTransform.position = Vector3.Lerp( m_DeathBoxes[ id ].cachedTransform.position, newPos, Time.deltaTime * activeSettings.BoxesLerpSpeed );
      }

    }

    /// <summary>
    /// Players who are dead or waiting to respawn are skipped. Only sides whose box is not deadly
    /// are checked, and the method returns true at the first player beyond the push buffer.
    /// FlapLevel passes the result to UpdatePath every round frame.
    /// </summary>
    public bool IsAnyPlayerInPushZone()
    {
      Camera cam = Camera.main;

      FlapRules.PathFollowSettings activeSettings = FlapRules.Instance.GetActivePathFollowSettings( FlapSceneContext.TutorialSettings );

      for( int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++ )
      {
        FlapPlayer player = ( FlapPlayer )FlapSceneContext.PlayerManager.Players[ i ];

        if( !player.IsAlive || player.WaitingForRespawn ) continue;

        // Viewport coordinates run from 0 to 1 across the view, so a MinX of 0.1 means a player in
        // the leftmost tenth counts as being in the push zone.
        Vector3 screenPos = cam.WorldToViewportPoint( FlapSceneContext.PlayerManager.Players[ i ].cachedTransform.position );

        if( !m_DeathBoxes[ LEFT ].IsDeadly() && screenPos.x < activeSettings.PathPushViewportBuffer.MinX )
        {
          return true;
        }
        if( !m_DeathBoxes[ RIGHT ].IsDeadly() && screenPos.x > activeSettings.PathPushViewportBuffer.MaxX )
        {
          return true;
        }
        if( !m_DeathBoxes[ TOP ].IsDeadly() && screenPos.y > activeSettings.PathPushViewportBuffer.MaxY )
        {
          return true;
        }
        if( !m_DeathBoxes[ BOTTOM ].IsDeadly() && screenPos.y < activeSettings.PathPushViewportBuffer.MinY )
        {
          return true;
        }
      }

      return false;
    }
  }
}
