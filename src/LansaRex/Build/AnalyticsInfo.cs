using UnityEngine;

namespace LansaRex.Build
{
	/// <summary>
	/// The analytics service's keys for a build; RuntimeBuildSettings refers to it, and analytics
	/// starts only when it is valid.
	/// </summary>
	[CreateAssetMenu(menuName = "Frantics/Analytics info")]
	public class AnalyticsInfo : ScriptableObject
	{
		public string GameKey;
		public string SecretKey;

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(GameKey) && !string.IsNullOrEmpty(SecretKey); }
		}
	}
}
