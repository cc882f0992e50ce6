/*
 * Trigger volume that tells a PsychoPlayer when it enters or leaves, finding the player through
 * the collider's parents so child colliders count. It also supplies a push along its own forward
 * axis, scaled by SpeedBoostersPushForce.
 */
namespace Frantics.Psycho
{
	using UnityEngine;
	using GalvoNor;
	using Boosts;

	public class PsychoSpeedBooster : BaseGameObject
	{
		private void OnTriggerEnter(Collider other)
		{
			PsychoPlayer player = other.GetComponentInParent<PsychoPlayer>();
			if (player != null)
			{
				player.SetInsideSpeedBooster(this, true);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			PsychoPlayer player = other.GetComponentInParent<PsychoPlayer>();
			if (player != null)
			{
				player.SetInsideSpeedBooster(this, false);
			}
		}
		public Vector3 GetPushForce()
		{
			return cachedTransform.forward * PsychoRules.Instance.SpeedBoostersPushForce;
		}
	}
}
