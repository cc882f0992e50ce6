/*
 * Runs a fan that pushes RocketFrame bodies inside a box trigger. StartFan switches the fan on,
 * and Update ramps m_Timer towards m_ActivationTime, turning it into m_Alpha. m_Alpha drives the
 * wind materials' _Emission from 0 to 2 and the rotator speed from 20 to m_MaxRotationRate. While
 * the fan is on, OnTriggerStay adds force along m_Direction, scaled by alpha and by the frame's
 * height in the box.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Rocket
{
	public class RocketForceTrigger : MonoBehaviour 
	{
		[SerializeField]
		private float m_Height = 5.0f;
		[SerializeField]
		private float m_Width = 5.0f;
		[SerializeField]
		private float m_Depth = 5.0f;
		[SerializeField]
		private float m_Force = 50.0f;
		[SerializeField]
		private BoxCollider m_BoxCollider;
		[Range(0.0f, 1.0f)]
		[SerializeField]
		private float m_StartForcePercentage = 0.6f;
        [SerializeField]
        private Vector3 m_Direction = Vector3.up;
		[SerializeField]
		private float m_ActivationTime = 5.0f;
		private float m_Timer = 0.001f;
		[SerializeField]
		private Renderer[] m_WindRenderers = new Renderer[0];
		/// <summary>
		/// Per-instance copies made through Renderer.material in Start and destroyed in OnDestroy.
		/// </summary>
		private Material[] m_WindMaterials = new Material[0];
		[SerializeField]
		private Vector3 m_LocalAxis = Vector3.up;
		private float m_Alpha;
		[SerializeField]
		private GameObject m_FanRotator;
		[SerializeField]
		public float m_MaxRotationRate;
		[SerializeField]
		private bool m_IsActivated = false;
		private int m_IncrementDecrementMultiplier = 1;

		private void Start () 
		{
			if(m_BoxCollider != null)
			{
				// Matches the collider to the three size fields; OnDrawGizmos does the same in the
				// editor.
				m_BoxCollider.size = new Vector3(m_Width, m_Height, m_Depth);
			}
			m_WindMaterials = new Material[m_WindRenderers.Length];
			for(int i = 0; i < m_WindRenderers.Length; i++)
			{
				m_WindMaterials[i] = m_WindRenderers[i].material;
			}
		}

		private void OnDestroy()
		{
			if(m_WindMaterials != null && m_WindMaterials.Length > 0)
			{
				for(int i = 0; i < m_WindMaterials.Length; i++)
				{
					if(m_WindMaterials[i] != null)
					{
						m_WindMaterials[i].mainTexture = null;
						Destroy(m_WindMaterials[i]);
					}
				}
			}
		}

		private void OnEnable()
		{
			m_Timer = 0.001f;
		}

		[ContextMenu("Start Fan")]
		public void StartFan()
		{
			m_IsActivated = true;
			m_IncrementDecrementMultiplier = 1;
			m_Timer = 0.001f;
			m_Alpha = 0;
		}

		[ContextMenu("Stop Fan")]
		public void StopFan()
		{
			// Only reverses the timer: the fan ramps down to zero and then switches off. ForceStop
			// turns it off at once.
			m_IncrementDecrementMultiplier = -1;
		}

		public void ForceStop()
		{
			m_IsActivated = false;
			m_Timer = 0.001f;
			for(int i = 0; i < m_WindMaterials.Length; i++)
			{
				m_WindMaterials[i].SetFloat("_Emission", 0.0f);
			}
		}

		private void Update()
		{
			if(m_IsActivated)
			{
				// The multiplier is +1 or -1, so the timer rises or falls by the frame time and
				// stays between 0 and m_ActivationTime.
				m_Timer = Mathf.Clamp (m_Timer + Time.deltaTime * m_IncrementDecrementMultiplier, 0.0f, m_ActivationTime);
				if(m_IncrementDecrementMultiplier < 0 && m_Timer <= 0.0f)
				{
					ForceStop();
					return;
				}
				// Example: with m_ActivationTime 5 and the timer at 2.5, alpha is 0.5, emission is
				// 1, and rotation runs halfway between 20 and m_MaxRotationRate.
				m_Alpha = m_Timer / m_ActivationTime;
				for(int i = 0; i < m_WindMaterials.Length; i++)
				{
					m_WindMaterials[i].SetFloat ("_Emission",Mathf.Lerp (0.0f, 2.0f, m_Alpha));
				}

				if(m_FanRotator != null)
				{
					float rotAmount = Mathf.Lerp (20.0f, m_MaxRotationRate, m_Alpha) * Time.deltaTime;
					m_FanRotator.transform.rotation *= Quaternion.Euler (m_LocalAxis * rotAmount);
				}
			}
		}

		private void OnTriggerStay(Collider other)
		{
			if(m_IsActivated)
			{
				RocketFrame frame = other.gameObject.GetComponent<RocketFrame>();
				if(frame != null)
				{
					Vector3 toFrame = frame.transform.position - transform.position;
					// Height factor: full force at or below the trigger's origin, falling linearly
					// to zero at m_Height above it.
					float heightAlpha = 1.0f - Mathf.Clamp01 (toFrame.y/m_Height);
					// The ramp starts from m_StartForcePercentage. With 0.6 and alpha 0.5 this
					// gives 0.6 + 0.4 * 0.5 = 0.8 before the height factor.
					float startAlpha = m_StartForcePercentage + (1.0f - m_StartForcePercentage) * m_Alpha;
					float finalAlpha = startAlpha * heightAlpha;
					Vector3 forceDirection = m_Force * m_Direction * finalAlpha;
                    // The Rigidbody is fetched from the same collider that holds the RocketFrame.
                    Rigidbody frameRigidBody = other.GetComponent<Rigidbody>();
                    frameRigidBody.AddForce(forceDirection);
				}
			}
		}

		private void OnDrawGizmos()
		{
			if(m_BoxCollider != null)
			{
				m_BoxCollider.size = new Vector3(m_Width, m_Height, m_Depth);
			}
		}
	}
}
