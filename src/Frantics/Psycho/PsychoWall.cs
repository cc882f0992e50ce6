/*
 * Pushes any object tagged Player that has a Rigidbody on that same object along the wall's
 * forward axis while it stays in the trigger; Acceleration mode ignores the body's mass.
 */
namespace Frantics.Psycho
{
	using GalvoNor;
	using UnityEngine;

	public class PsychoWall : BaseGameObject
	{
		[SerializeField] private float m_PushForce = 10f;
		[SerializeField] private float m_MaxShakeMagnitudeThreshold = 3f;

		private void OnTriggerStay(Collider other)
		{
			if (other.gameObject.CompareTag("Player"))
			{
				Rigidbody otherRigidBody = other.gameObject.GetComponent<Rigidbody>();
				if (otherRigidBody != null)
				{
					otherRigidBody.AddForce(transform.forward * m_PushForce * Time.deltaTime, ForceMode.Acceleration);
				}
			}
		}
	}
}
