/*
 * Connects a level's round flow. Awake collects the respawners under m_RespawnersBase, sorts them
 * by descending world x, flags the last one and subscribes to the path follower's final-point
 * event. Preround makes the camera track the path follower. Round start adds the camera attachment
 * to camera space, activates its boxes and resets the path, and round end undoes the camera hooks.
 * Each round update first advances the path follower, passing it whether any player is in the push
 * zone, and then activates only the respawner that has just entered its active zone.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Flap
{
  public class FlapLevel : BaseGameObject, IFlapSceneContextInjector
  {
    [SerializeField]
    private FlapAttachToCamera m_AttachToCamera;
    [SerializeField]
    private FlapPathFollow m_PathFollower;
    [SerializeField]
    private GameObject m_RespawnersBase;
    [SerializeField]
    private SpawnManager m_SpawnManager;
    [SerializeField]
    private Transform m_AITargetParent;

    private List<FlapRespawner> m_Respawners = new List<FlapRespawner>();

    private FlapFinishPlatform m_FinishPlatform;

    public SpawnManager SpawnManager
    {
      get { return m_SpawnManager; }
    }

    public FlapSceneContext FlapSceneContext { get; set; }

    private bool m_LastRespawnerReached;
    public bool LastRespawnerReached
    {
      get
      {
        return m_LastRespawnerReached;
      }
    }

    protected override void Awake()
    {
      base.Awake();
      this.Inject( gameObject );

      m_Respawners = new List<FlapRespawner>( m_RespawnersBase.GetComponentsInChildren<FlapRespawner>() );
      // Sorting by descending x puts the rightmost respawner first and the leftmost last. For
      // example, x values 30, 10 and 20 sort to 30, 20, 10, so SetLastInLevel goes to the
      // respawner at 10.
      m_Respawners = m_Respawners.OrderByDescending( r => r.cachedTransform.position.x ).ToList();

      m_Respawners[ m_Respawners.Count - 1 ].SetLastInLevel();

      // This subscription is removed again in OnDestroy.
      m_PathFollower.OnReachedFinalPoint += OnCameraReachedFinalPoint;
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      // The finish platform is looked up again on every enable; the result is null when no child
      // has one.
      m_FinishPlatform = GetComponentInChildren<FlapFinishPlatform>();

      // Cleared on every enable, so a re-enabled level tracks its last respawner afresh.
      m_LastRespawnerReached = false;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      m_PathFollower.OnReachedFinalPoint -= OnCameraReachedFinalPoint;
    }

    public void OnPreRoundStarted()
    {
      FlapCameraController cameraController = FlapSceneContext.CameraController as FlapCameraController;
      cameraController.TrackObject( m_PathFollower.cachedGameObject );
    }

    public void OnRoundStarted()
    {
      FlapCameraController cameraController = FlapSceneContext.CameraController as FlapCameraController;
      cameraController.AddToCameraSpace( m_AttachToCamera.cachedTransform );
      m_AttachToCamera.Activate();

      m_PathFollower.Reset();
    }

    public void OnRoundUpdate()
    {
      m_PathFollower.UpdatePath( m_AttachToCamera.IsAnyPlayerInPushZone() );
      UpdateRespawners();
    }

    /// <summary>
    /// Compares each respawner's active-zone flag before and after UpdateIsInActiveZone. A
    /// respawner outside its zone is switched off, unless it is the last one and has already been
    /// reached. The first respawner found entering its zone is switched on and every other
    /// respawner is switched off.
    /// </summary>
    private void UpdateRespawners()
    {
      for( int i = 0; i < m_Respawners.Count; i++ )
      {
        bool wasInActiveZone = m_Respawners[ i ].IsInActiveZone();
        m_Respawners[ i ].UpdateIsInActiveZone();
        bool isInActiveZone = m_Respawners[ i ].IsInActiveZone();

        if( !isInActiveZone )
        {
          // Once the last respawner has been reached it stays active even after it leaves its
          // zone.
          if( !m_LastRespawnerReached || i != m_Respawners.Count - 1 )
          {
            m_Respawners[ i ].SetActive( false );
          }
        }

        if( !wasInActiveZone && isInActiveZone )
        {
          m_Respawners[ i ].SetActive( true );

          if( i == m_Respawners.Count - 1 )
          {
            m_LastRespawnerReached = true;
          }

          for( int j = 0; j < m_Respawners.Count; j++ )
          {
            if( m_Respawners[ j ] != m_Respawners[ i ] )
            {
              m_Respawners[ j ].SetActive( false );
            }
          }
          // Stopping here means respawners after index i keep their previous zone flag until a
          // later frame.
          break;
        }

      }
    }

    public void OnRoundEnded()
    {
      FlapCameraController cameraController = FlapSceneContext.CameraController as FlapCameraController;
      cameraController.StopTrackingObject( m_PathFollower.cachedGameObject );
      cameraController.RemoveFromCameraSpace( m_AttachToCamera.cachedTransform, transform );
    }

    /// <summary>
    /// UpdatePath raises this only once until the next Reset, so the end of the level is reported
    /// once per round.
    /// </summary>
    private void OnCameraReachedFinalPoint()
    {
      ((FlapPlayerManager)FlapSceneContext.PlayerManager).EndOfLevelReached();
    }

    private void DeactivateRecursively( GameObject obj )
    {
      var act = obj.GetComponent<IActivatableObj>();
      if( act != null ) act.IsActive = false;

      for( int i = 0; i < obj.transform.childCount; i++ )
      {
        var child = obj.transform.GetChild( i );
        DeactivateRecursively( child.gameObject );
      }
    }

    public Transform GetTrackingObjectTransform()
    {
      return m_PathFollower.cachedTransform;
    }

    public Transform GetNextTargetOnPath()
    {
      return m_PathFollower.GetNextTarget();
    }

    public FlapFinishPlatform GetFinishPlatform()
    {
      return m_FinishPlatform;
    }

    public FlapAttachToCamera GetCameraAttach()
    {
      return m_AttachToCamera;
    }

    /// <summary>
    /// Returns the direct children of m_AITargetParent in hierarchy order. It returns null rather
    /// than an empty list when no parent is assigned, so callers must check for null.
    /// </summary>
    public List<Transform> GetAllAITargets()
    {
      if( m_AITargetParent == null )
      {
        return null;
      }

      List<Transform> targets = new List<Transform>();

      for( int i = 0; i < m_AITargetParent.childCount; ++i )
      {
        targets.Add( m_AITargetParent.GetChild( i ) );
      }

      return targets;
    }

  }
}
