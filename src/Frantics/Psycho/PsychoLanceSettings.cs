/*
 * Serializable bundle of lance tuning values; PsychoRules keeps one instance for the normal lance
 * and a second one for the super lance.
 */
namespace Frantics.Psycho
{
	using System;
	using UnityEngine;

	[Serializable]
	public class PsychoLanceSettings
	{
		public bool RotateLance;
		public float LanceImpactForce = 10f;
		public float KnockbackForce = 4f;
		public float PlayerCollisionMagnitudeThreshold = 2f;
		public Vector3 DonutSpacingOnLance = new Vector3(0f, 0f, 0.2f);
		public int MaxDonutsOnLance = 5;
		public float LanceRotationSpeed = 400f;
		public float LancePowerMoveRotationSpeed = 720f;
		public float LancePowerMoveDuration = 1f;
		public float LancePowerMoveCooldown = 1f;
	}
}
