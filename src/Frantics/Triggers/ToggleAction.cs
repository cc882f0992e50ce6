/*
 * Flips the linked ToggleCondition when fired and flips it again on revert, so a firing followed
 * by its revert leaves the condition as it was.
 */
using UnityEngine;

namespace Frantics.Triggers
{
	public class ToggleAction : BaseAction
	{
		
		#region Public
		
		[Header("'Toggle' Specific Settings")]
		public ToggleCondition toggleCondition				= null;
		
		#endregion Public
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			toggleCondition.Toggle();
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);
			
			toggleCondition.Toggle();
		}
		
		#endregion Functions
		
		
	}
}
