/*
 * Moves this transform along the m_Path waypoints. Its speed eases toward the fast speed in normal
 * play and toward the default speed in tutorial mode. FlapLevel calls UpdatePath on every round
 * frame. Once the follower is past the last waypoint it raises OnReachedFinalPoint once. Reset
 * only re-arms that event and does not rewind the waypoint index. GetNextTarget returns the
 * current waypoint, or null once the path is finished.
 */
using Frantics.Core;
using GalvoNor;
using System;
using UnityEngine;

namespace Frantics.Flap
{
  public class FlapPathFollow : BaseGameObject, IFlapSceneContextInjector
  {
    [Tooltip( "Path that will be followed" )]
    [SerializeField]
    private Transform[] m_Path = null;

    /// <summary>
    /// Index of the waypoint being approached. It only ever increases, and Reset does not rewind
    /// it.
    /// </summary>
    private int m_PathNextGoal = 0;
    private float m_CurrentSpeed;

    private bool m_HasReachedFinalPoint;

    public event Action OnReachedFinalPoint;

    public FlapSceneContext FlapSceneContext { get; set; }

    protected override void Awake()
    {
      base.Awake();
      this.Inject( gameObject );

      // Inject runs first because reading the settings needs FlapSceneContext.
      m_CurrentSpeed = FlapRules.Instance.GetActivePathFollowSettings( FlapSceneContext.TutorialSettings ).PathFollowDefaultSpeed;
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
      m_HasReachedFinalPoint = false;
    }

    /// <summary>
    /// Updates the path.
    /// </summary>
    /// <param name="isBeingPushed">If set to <c>true</c> is being pushed.</param>
    public void UpdatePath( bool isBeingPushed = false )
    {
      if( m_PathNextGoal >= m_Path.Length )
      {
        // The flag makes the event fire once; later calls return here without moving.
        if( !m_HasReachedFinalPoint && OnReachedFinalPoint != null )
        {
          OnReachedFinalPoint();
        }

        m_HasReachedFinalPoint = true;
        return;
      }

      FlapRules.PathFollowSettings activeSettings = FlapRules.Instance.GetActivePathFollowSettings( FlapSceneContext.TutorialSettings );

      if( !FlapSceneContext.Config.IsTutorial )
      {
        // Moves the speed a fraction deltaTime * PathFollowSpeedChangeFactor of the way to the
        // target. For example, a current speed of 2, a fast speed of 6, a factor of 1 and a step
        // of 0.02 s give 2 + 4 * 0.02 = 2.08.
        m_CurrentSpeed = Mathf.Lerp( m_CurrentSpeed, activeSettings.PathFollowFastSpeed, Time.deltaTime * activeSettings.PathFollowSpeedChangeFactor );
      }
      else
      {
        m_CurrentSpeed = Mathf.Lerp( m_CurrentSpeed, activeSettings.PathFollowDefaultSpeed, Time.deltaTime * activeSettings.PathFollowSpeedChangeFactor );
      }

      Transform nextGoalTransform = m_Path[ m_PathNextGoal ];
      Vector3 targetDirection = nextGoalTransform.position - cachedTransform.position;
      float targetMagnitude = targetDirection.magnitude;
      float moveMagnitude = Time.deltaTime * m_CurrentSpeed;

      // On an overshoot the follower snaps exactly onto the waypoint and the rest of the step is
      // dropped. A step that exactly equals the distance takes the else branch. That branch lands
      // on the waypoint without advancing, and the next frame advances from a distance of zero.
      if( moveMagnitude > targetDirection.magnitude )
      {
        m_PathNextGoal++;
        cachedTransform.position = nextGoalTransform.position;
      }
      else
      {
        cachedTransform.position += targetDirection.normalized * moveMagnitude;
      }
    }

    /// <summary>
    /// Gets the next target.
    /// </summary>
    /// <returns>The next target.</returns>
    public Transform GetNextTarget()
    {
      // Returns null once every waypoint has been passed.
      if( m_PathNextGoal >= 0 && m_PathNextGoal < m_Path.Length )
      {
        return m_Path[ m_PathNextGoal ];
      }

      return null;
    }
  }
}
