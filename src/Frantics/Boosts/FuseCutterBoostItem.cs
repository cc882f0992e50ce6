/*
 * Boost item that reports FuseCutter as its type and inherits all of its behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using Frantics.PlayerComponents;
using Frantics.Core;

namespace Frantics.Boosts
{
	public class FuseCutterBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.FuseCutter;
			}
		}
	}
}
