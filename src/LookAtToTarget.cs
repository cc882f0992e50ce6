/*
 * Turns the object each frame toward an assigned Target, in world or local space, and also runs in
 * edit mode.
 */
using UnityEngine;

using GalvoNor;

[ExecuteInEditMode]
public class LookAtToTarget : BaseGameObject
{
	#region Attributes

	[SerializeField]
	private Transform m_Target;
	[SerializeField]
	private bool m_UseLocalSpace = false;
	[SerializeField]
	private float m_LookAtSpeed = 100f;
	[SerializeField]
	private Vector3 m_UpVector = Vector3.up;

	#endregion

	#region Properties

	public Transform Target
	{
		get
		{
			return m_Target;
		}
		set
		{
			m_Target = value;
		}
	}

	#endregion

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();
	}

	private void Update()
	{
		// With no target assigned, the object keeps its current rotation.
		if (m_Target != null)
		{
			Vector3 toTargetVector = Vector3.zero;
			if (m_UseLocalSpace)
			{
				// Local positions are each relative to their own parent, so this direction only
				// lines up with world space when both objects share a parent.
				toTargetVector = (m_Target.localPosition - cachedTransform.localPosition).normalized;
			}
			else
			{
				toTargetVector = (m_Target.position - cachedTransform.position).normalized;

			}
			Quaternion targetRot = Quaternion.LookRotation(toTargetVector, m_UpVector);

			if (m_UseLocalSpace)
			{
				// Slerp clamps t to 1, so high speeds snap to the target instead of easing toward
				// it.
				cachedTransform.localRotation = Quaternion.Slerp(cachedTransform.localRotation, targetRot, m_LookAtSpeed * Time.deltaTime);
			}
			else
			{
				cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, targetRot, m_LookAtSpeed * Time.deltaTime);
			}
		}
	}

	#endregion
}
