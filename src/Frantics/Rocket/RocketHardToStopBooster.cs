/*
 * Booster whose stopping delay comes from an inspector value instead of zero.
 */
namespace Frantics.Rocket
{
	using UnityEngine;

	public class RocketHardToStopBooster : RocketBooster
	{
		[SerializeField]
		private float			m_StoppingDelay;

		public override float GetStoppingDelay()
		{
			return m_StoppingDelay;
		}
	}
}
