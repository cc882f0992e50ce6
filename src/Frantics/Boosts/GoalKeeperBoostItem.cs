/*
 * Boost item that reports GoalKeeper as its type and inherits all behaviour.
 */
using UnityEngine;
using Frantics.UI;

namespace Frantics.Boosts
{
	public class GoalKeeperBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.GoalKeeper;
			}
		}
	}
}
