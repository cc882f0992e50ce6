/*
 * Turns the object each frame toward the main camera, in world space or local space, and also runs
 * in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

using GalvoNor;

[ExecuteInEditMode]
public class LookAtMainCamera : BaseGameObject
{
    #region Attributes

    [SerializeField]
    private bool m_UseLocalSpace = false;
    [SerializeField]
    private float m_LookAtSpeed = 100f;
    [SerializeField]
    private Vector3 m_UpVector = Vector3.up;

    #endregion


    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
    }

    private void Update()
    {
        // Camera.main can be null, for example in a scene with no tagged camera, so the frame is
        // skipped.
        if (Camera.main == null)
        {
            return;
        }

        Vector3 toCamVector = Vector3.zero;
        if (m_UseLocalSpace)
        {
            toCamVector = (Camera.main.transform.localPosition - cachedTransform.localPosition).normalized;
        }
        else
        {
            toCamVector = (Camera.main.transform.position - cachedTransform.position).normalized;

        }
        // m_UpVector fixes the roll of the target rotation around the viewing direction.
        Quaternion targetRot = Quaternion.LookRotation(toCamVector, m_UpVector);

        if (m_UseLocalSpace)
        {
            // Slerp clamps its t value to 1, so the default speed of 100 with a 0.016 s frame (t
            // 1.6) snaps straight to the target. Only speeds below about 1/deltaTime give a
            // visible ease.
            cachedTransform.localRotation = Quaternion.Slerp(cachedTransform.localRotation, targetRot, m_LookAtSpeed * Time.deltaTime);
        }
        else
        {
            cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, targetRot, m_LookAtSpeed * Time.deltaTime);
        }
    }

    #endregion
}
