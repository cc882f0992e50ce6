/*
 * Boost that keeps the missiles registered through AddMissile and destroys them when its timer
 * expires.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Frantics.Boosts
{
	public class HeatSeekingTargetBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get
			{
				return BoostType.HeatSeekingTarget;
			}
		}

		List<GameObject> m_Missiles = new List<GameObject>();

		public void AddMissile( GameObject missile )
		{
			m_Missiles.Add( missile );
		}

		protected override void TimerExpired()
		{
			// The player is notified through the base method before the missiles are destroyed.
			base.TimerExpired();
			
			foreach( var missile in m_Missiles )
			{
				Object.Destroy( missile.gameObject );
			}
		}
	}
}
