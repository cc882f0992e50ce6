using UnityEngine;
using GalvoNor;

/// <summary>
/// Moves its object along an axis at a constant speed while enabled, in world or local space.
/// Scenery that scrolls past (the walk, the prison and auction visuals, the Chu layouts) is
/// paused and resumed by toggling enabled. It can destroy its object once it has travelled a
/// set distance, so spawned scenery cleans itself up.
/// </summary>
public class TranslateOnAxis : ExtendedMonoBehaviour
{
  [SerializeField]
  private float m_Speed = 1f;

  [SerializeField]
  private Vector3 m_Axis = Vector3.left;

  [SerializeField]
  private bool b_LocalSpace = false;

  [SerializeField]
  private bool b_DestroyAfterDistance = false;

  [SerializeField]
  private float m_MaxDistance = 100f;

  private float m_DistanceTravelled = 0f;

  /// <summary>
  /// Sets everything at once for objects created at runtime, e.g. speed 2 along Vector3.left in
  /// world space, destroyed after 100 units.
  /// </summary>
  public void Initialise(float speed, Vector3 axis, bool localSpace, bool destroyAfterDistance, float maxDistance)
  {
    m_Speed = speed;
    m_Axis = axis;
    b_LocalSpace = localSpace;
    b_DestroyAfterDistance = destroyAfterDistance;
    m_MaxDistance = maxDistance;
    m_DistanceTravelled = 0f;
  }

  public void SetTranslationSpeed(float speed)
  {
    m_Speed = speed;
  }

  private void Update()
  {
    if (m_Axis == Vector3.zero)
      return;

    // The axis is normalized so m_Speed alone sets units per second.
    float step = m_Speed * Time.deltaTime;
    Vector3 direction = m_Axis.normalized;

    if (b_LocalSpace)
      transform.localPosition += direction * step;
    else
      transform.position += direction * step;

    m_DistanceTravelled += Mathf.Abs(step);

    if (b_DestroyAfterDistance && m_DistanceTravelled >= m_MaxDistance)
    {
      Destroy(gameObject);
    }
  }
}
