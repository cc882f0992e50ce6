using System;

using UnityEngine;

using GalvoNor;

// Works on local cordinates, always no matter of who is it's parent
public class RotateLocalAxis : ExtendedMonoBehaviour
{
    #region Attributes

    [SerializeField]
    private bool b_RandomStartRotation;
    [SerializeField]
    private Vector3 m_LocalAxis = Vector3.up;
    [SerializeField]
    private float m_RotationRateDegrees = 360f;
    [SerializeField]
    private bool m_RandomRotationOnUpdate = true;

    #endregion

    #region MonoBehaviour

    protected override void Start()
    {
        base.Start();

        if (b_RandomStartRotation == true)
        {
            // This sets local rotation, replacing any existing one with a random angle about the
            // axis.
            transform.localRotation = Quaternion.Euler(m_LocalAxis * UnityEngine.Random.Range(0.0f, 360.0f));
        }
    }

    // Use LateUpdate to rotate over animation
    void LateUpdate()
    {
        if (m_RandomRotationOnUpdate)
        {
            // Multiplying on the right turns about the local axis. At 360 degrees per second and
            // 60 fps, that is 6 degrees per frame.
            transform.rotation *= Quaternion.Euler(m_LocalAxis * m_RotationRateDegrees * Time.deltaTime);
        }
    }
    #endregion

    public void SetRotationRate(float rate)
    {
        m_RotationRateDegrees = rate;
    }
}
