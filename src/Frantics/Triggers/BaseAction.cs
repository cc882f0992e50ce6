using GalvoNor;
using UnityEngine;

namespace Frantics.Triggers
{
	/// <summary>
	/// A reaction placed in a scene and set off by the conditions that list it: PerformAction runs
	/// when a condition is fulfilled, with the collider that fulfilled it, and Revert when that
	/// condition stops holding. Subclasses do their work after calling the base.
	/// </summary>
	public class BaseAction : BaseGameObject
	{
		
		#region Public
		
		/// <summary>
		/// Performs less reverts so far; ActionCounterCondition counts toward it.
		/// </summary>
		[HideInInspector]
		public int triggeredCount							= 0;
		
		#endregion Public
		
		
		
		
		
		#region Functions
		
		/// <summary>
		/// Performs this action for other, as a fulfilled condition does.
		/// </summary>
		public void Perform(Collider other)
		{
			PerformAction(other);
		}
		
		/// <summary>
		/// Reverts this action for other, as a condition that stops holding does.
		/// </summary>
		public void Undo(Collider other)
		{
			Revert(other);
		}
		
		protected virtual void PerformAction(Collider other)
		{
			triggeredCount++;
		}
		
		protected virtual void Revert(Collider other)
		{
			triggeredCount--;
		}
		
		#endregion Functions
		
		
	}
}
