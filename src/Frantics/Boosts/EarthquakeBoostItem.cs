/*
 * Boost item that reports Earthquake as its type and inherits all behaviour.
 */
using UnityEngine;

namespace Frantics.Boosts
{
	public class EarthquakeBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.Earthquake;
			}
		}
	}
}
