/*
 * Moves the object each frame straight toward a target at a constant speed in units per second.
 */
using UnityEngine;

using GalvoNor;

public class MoveToTarget : BaseGameObject
{
	#region Attributes

	[SerializeField]
	private Transform m_Target;
	[SerializeField]
	private float m_Speed;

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
	public float Speed
	{
		get
		{
			return m_Speed;
		}
		set
		{
			m_Speed = value;
		}
	}

	#endregion

	#region MonoBehaviour

	private void Update()
	{
		// For example, speed 2 with a 0.02 s frame gives a 0.04 unit step. MoveTowards stops at
		// the target and never overshoots it.
		float step = m_Speed * Time.deltaTime;

		cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, m_Target.position, step);
	}
	#endregion
}
