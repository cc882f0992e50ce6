/*
 * Smoothly turns the object toward a chosen object while a focus flag is on, and eases back when
 * the flag is off. The resulting rotation is clamped per Euler axis to limits around the rotation
 * recorded at start. StartFocus and StopFocus toggle the flag, and LateUpdate advances a progress
 * timer that sets how strongly the rotation blends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GalvoNor;

public class LookAtSmooth : BaseGameObject
{
    #region Attributes

    [SerializeField]
    protected GameObject m_LookAtObject;
    [SerializeField]
    protected float m_TimeToLookAt;
    [SerializeField]
    protected Vector3 m_AngleLimits;
    [Tooltip("Wait for the first animation frame to set the initial rotation of object.")]
    [SerializeField]
    protected bool m_WaitForFirstAnimationFrame;

    protected bool m_FocusIn;
    /// <summary>
    /// Seconds of focus accumulated, kept within 0..m_TimeToLookAt. It sets the blend weight and
    /// keeps LateUpdate working while focus eases out.
    /// </summary>
    protected float m_FocusProgress;

    protected Quaternion m_StartRotation;

    protected bool m_Started;

    #endregion


    #region Properties

    public GameObject LookAtObject
    {
        get
        {
            return m_LookAtObject;
        }
        set
        {
            m_LookAtObject = value;
        }
    }
    public float TimeToLookAt
    {
        get
        {
            return m_TimeToLookAt;
        }
        set
        {
            m_TimeToLookAt = value;
        }
    }
    public Vector3 AngleLimits
    {
        get
        {
            return m_AngleLimits;
        }
        set
        {
            m_AngleLimits = value;
        }
    }
    public bool WaitForFirstAnimationFrame
    {
        get
        {
            return m_WaitForFirstAnimationFrame;
        }
        set
        {
            m_WaitForFirstAnimationFrame = value;
        }
    }

    #endregion


    #region MonoBehaviour

    /// <summary>
    /// This runs as a coroutine so it can optionally wait two frames before recording the reference
    /// rotation, letting an animation pose the object first. LateUpdate does nothing until
    /// m_Started is set.
    /// </summary>
    protected IEnumerator Start()
    {
        base.Start();

        if (WaitForFirstAnimationFrame)
        {
            yield return null;
            yield return null;
        }

        m_StartRotation = cachedTransform.rotation;

        m_Started = true;
    }

    protected void LateUpdate()
    {
        if (m_Started)
        {
            // The object keeps turning while focus is on, or while progress is still draining
            // after StopFocus.
            if (m_FocusProgress > 0f || m_FocusIn)
            {
                m_FocusProgress = Mathf.Clamp(m_FocusProgress + (m_FocusIn ? Time.deltaTime : -Time.deltaTime), 0f, m_TimeToLookAt);

                // For example, with a 2 s look time and 0.5 s of progress, the rotation blends a
                // quarter of the way this frame. Each frame it blends from the current rotation,
                // so the motion builds up across frames.
                float lerp = m_FocusProgress / m_TimeToLookAt;

                Vector3 toTargetVector = LookAtObject.transform.position - cachedTransform.position;

                Quaternion targetLook = Quaternion.LookRotation(toTargetVector, cachedTransform.up);

                Quaternion toUse = Quaternion.Slerp(cachedTransform.rotation, targetLook, lerp);

                float dx = Mathf.DeltaAngle(m_StartRotation.eulerAngles.x, toUse.eulerAngles.x);
                if (Mathf.Abs(dx) > m_AngleLimits.x)
                {
                    // An out-of-limit offset is scaled back to the limit while keeping its sign.
                    // For example, a start angle of 10, a blended angle of 50 and a limit of 30
                    // give an offset of 40, so the result is 30 + 10 = 40.
                    dx = dx * (m_AngleLimits.x / Mathf.Abs(dx)) + m_StartRotation.eulerAngles.x;
                }
                else
                {
                    dx = toUse.eulerAngles.x;
                }

                float dy = Mathf.DeltaAngle(m_StartRotation.eulerAngles.y, toUse.eulerAngles.y);
                if (Mathf.Abs(dy) > m_AngleLimits.y)
                {
                    dy = dy * (m_AngleLimits.y / Mathf.Abs(dy)) + m_StartRotation.eulerAngles.y;
                }
                else
                {
                    dy = toUse.eulerAngles.y;
                }

                float dz = Mathf.DeltaAngle(m_StartRotation.eulerAngles.z, toUse.eulerAngles.z);
                if (Mathf.Abs(dz) > m_AngleLimits.z)
                {
                    dz = dz * (m_AngleLimits.z / Mathf.Abs(dz)) + m_StartRotation.eulerAngles.z;
                }
                else
                {
                    dz = toUse.eulerAngles.z;
                }

                // The three axes are limited independently and then recombined into one rotation.
                toUse = Quaternion.Euler(dx, dy, dz);

				cachedTransform.rotation = toUse;
			}
		}
	}

	#endregion

	#region Script Context Menu

	/// <summary>
	/// Also callable from the component's context menu in the editor.
	/// </summary>
	[ContextMenu("Start Focus")]
	public void StartFocus()
	{
		m_FocusIn = true;
	}

	[ContextMenu("Stop Focus")]
	public void StopFocus()
	{
		m_FocusIn = false;
	}
	#endregion
}
