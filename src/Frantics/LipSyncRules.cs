/*
 * Holds the tunable lip-sync settings: three mouth-opening volume triggers, the audio sample
 * update delay, blend speed and range of motion, each limited in the Inspector by its Range.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics
{
	public class LipSyncRules : ReactiveScriptableObject
	{
		[Range(0.0001f, .012f)]
		public float saySmallTrigger;

		[Range(0.0001f, .012f)]
		public float sayMediumTrigger;

		[Range(0.0001f, .015f)]
		public float sayLargeTrigger;

		[Range(0.01f, 1f), Tooltip("Duration between audio sample updates")]
		public float audioUpdateDelay;

		[Range(0, 100), Tooltip("Shape key transition duration")]
		public float blendSpeed;

		[Range(0, 100), Tooltip("Range of total motion allowed")]
		public float rangeOfMotion;
	}
}
