/*
 * Moves a flame along a fixed direction at a speed that grows by m_FlameAcceleration each second.
 * It shrinks uniformly each frame and destroys itself once its scale falls below m_FlameMagnitude.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Flap
{
	public class FlapFlame : BaseGameObject
	{
		[SerializeField] private float m_FlameMagnitude = 0.2f;
		[SerializeField] private Vector3 m_FlameSpeed;
		[SerializeField] private float m_FlameAcceleration;
		[SerializeField] private float m_FlameDecay;
		private int m_PlayerID;
		[SerializeField] private Vector3 m_FlameDirection;
		private float m_DecayConstant;
		private float m_LifeTime;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			// The starting x scale sets the shrink rate, so larger flames shrink proportionally
			// faster.
			m_DecayConstant = transform.localScale.x;
			// The direction is taken once, and Translate reads it in local space by default.
			m_FlameDirection = -transform.up;

			var yRot = -transform.rotation.eulerAngles.y;	
			transform.Rotate(Vector3.up, yRot);

			base.Start();
		}

		private void Update()
		{
			m_LifeTime += Time.deltaTime;
			float movement = m_FlameSpeed.magnitude;
			movement += m_FlameAcceleration * Time.deltaTime;
			// A zero m_FlameSpeed stays zero, since Normalize returns zero for it, so the flame
			// never moves.
			m_FlameSpeed.Normalize();
			m_FlameSpeed *= movement;
			float yRot = -transform.rotation.eulerAngles.y;
			transform.Rotate(Vector3.up, yRot);
			transform.Translate(m_FlameDirection * m_FlameSpeed.magnitude * Time.deltaTime);
			// All axes are set from x, so the scale becomes uniform. For example, start scale 1
			// with decay 0.5 loses 0.5 per second.
			transform.localScale = new Vector3(transform.localScale.x - (m_DecayConstant * m_FlameDecay * Time.deltaTime), transform.localScale.x - (m_DecayConstant * m_FlameDecay * Time.deltaTime), transform.localScale.x - (m_DecayConstant * m_FlameDecay * Time.deltaTime));
			// A uniform scale s has magnitude s·√3, so with the default 0.2 the flame dies once s
			// ≤ about 0.115.
			if (transform.localScale.magnitude <= m_FlameMagnitude)
			{
				Destroy(gameObject);
			}
		}
	}
}
