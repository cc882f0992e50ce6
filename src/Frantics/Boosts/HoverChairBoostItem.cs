/*
 * Boost item whose only specialisation is reporting the HoverChair boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
	public class HoverChairBoostItem : BoostItem
	{
		public override BoostType ItemType { get { return BoostType.HoverChair; } }
        
	}
}
