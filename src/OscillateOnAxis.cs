/*
 * Moves the object back and forth along a normalized axis as a sine wave of the given magnitude.
 * Absolute mode sets the position from the start point each frame. Additive mode removes last
 * frame's sine offset and adds the new one, so movement from other sources is kept.
 */
using UnityEngine;
using GalvoNor;

public class OscillateOnAxis : ExtendedMonoBehaviour
{
  [SerializeField]
  private bool b_Additive = false;

  private float m_Angle = 0f;
  private float m_AngleDelta = 0f;

  [SerializeField]
  private float m_Period = 1f;
  [SerializeField]
  private float m_Magnitude = 1f;

  [SerializeField]
  private Vector3 m_Axis = Vector3.right;

  private Vector3 m_StartPos = Vector3.zero;

  protected override void Start()
  {
    base.Start();
    m_StartPos = transform.position;
  }

  private void Update()
  {
    if (m_Axis == Vector3.zero)
      return;

    m_Axis.Normalize();

    if (!b_Additive)
      transform.position = m_StartPos + m_Axis * m_Magnitude * Mathf.Sin(m_Angle);
    else
    {
      // m_Angle − m_AngleDelta is the previous frame's angle, so this undoes exactly the offset
      // applied last frame.
      transform.position -= m_Axis * m_Magnitude * Mathf.Sin(m_Angle - m_AngleDelta);
      transform.position += m_Axis * m_Magnitude * Mathf.Sin(m_Angle);
    }

    // m_Period acts as cycles per second: 2 gives 4π radians per second. The delta is stored for
    // the additive undo on the next frame.
    m_AngleDelta = m_Period * Mathf.PI * 2 * Time.deltaTime;
    m_Angle += m_AngleDelta;
  }

}
