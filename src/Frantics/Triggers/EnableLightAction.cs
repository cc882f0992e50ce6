/*
 * Switches one light on when fired and off on revert. Revert always turns it off, whatever its
 * state was before firing.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class EnableLightAction : BaseAction
	{
		
		#region Public
		
		[Header("'Enable Light' Specific Settings")]
		public Light targetLight							= null;
		
		#endregion Public
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			targetLight.enabled = true;
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);
			
			targetLight.enabled = false;
		}
		
		#endregion Functions
		
		
	}
}
