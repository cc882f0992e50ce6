using System;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Flap
{
  /// <summary>
  /// Used for checking if player is grounded
  /// </summary>
  public class FlapGroundChecker : BaseGameObject
  {
    public bool IsGrounded
    {
      get
      {
        // Grounded while at least one distinct Ground-tagged object is touching.
        return m_GroundObjects.Count > 0;
      }
    }

    private List<GameObject> m_GroundObjects = new List<GameObject>();

    private float m_LastGroundedTimeStamp = 0f;
    public float LastGroundedTimeStamp
    {
      get
      {
        return m_LastGroundedTimeStamp;
      }
    }

    private float m_LastNotGroundedTimeStamp = 0f;
    public float LastNotGroundedTimeStamp
    {
      get
      {
        return m_LastNotGroundedTimeStamp;
      }
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      m_GroundObjects.Clear();
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      // Clears on disable so the checker does not report stale contacts when it is re-enabled.
      Clear();
    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerEnter( Collider other )
    {
      AddObject( other.gameObject );
    }

    /// <summary>
    /// Raises the trigger stay event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerStay( Collider other )
    {
      AddObject( other.gameObject );
    }

    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerExit( Collider other )
    {
      RemoveObject( other.gameObject );
    }

    /// <summary>
    /// Adds the object.
    /// </summary>
    /// <param name="go">Go.</param>
    private void AddObject( GameObject go )
    {
      bool lastStateWasGrounded = IsGrounded;

      // Duplicates are ignored because Stay fires every physics step for the same collider.
      if( go.tag == "Ground" && !m_GroundObjects.Contains( go ) )
      {
        m_GroundObjects.Add( go );
      }

      if( !lastStateWasGrounded && IsGrounded )
      {
        m_LastNotGroundedTimeStamp = Time.time;
      }
    }

    /// <summary>
    /// Removes the object.
    /// </summary>
    /// <param name="go">Go.</param>
    private void RemoveObject( GameObject go )
    {
      bool lastStateWasGrounded = IsGrounded;

      // Exits from objects that were never added are ignored.
      if( m_GroundObjects.Contains( go ) )
      {
        m_GroundObjects.Remove( go );
      }

      if( lastStateWasGrounded && !IsGrounded )
      {
        m_LastGroundedTimeStamp = Time.time;
      }
    }
  }
}
