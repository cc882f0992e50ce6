/*
 * Boost item that reports ExtraDonutBomb as its type and inherits all behaviour.
 */
using UnityEngine;

namespace Frantics.Boosts
{
	public class ExtraDonutBombBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.ExtraDonutBomb;
			}
		}
	}
}
