using GalvoNor;
using UnityEngine;

namespace Frantics.Triggers
{
	/// <summary>
	/// A condition placed in a scene that sets off its actions: each time it is fulfilled they
	/// perform with the collider that fulfilled it, and each time it is unfulfilled they revert.
	/// On its own it is a trigger volume: every collider that enters its trigger collider fulfils
	/// it and every one that leaves unfulfils it. Subclasses fulfil it by their own rules.
	/// </summary>
	public class BaseCondition : BaseGameObject
	{
		
		#region Public
		
		[Header("Condition Settings")]
		[Tooltip("The actions performed when this condition is fulfilled and reverted when it is unfulfilled.")]
		public BaseAction[] actions							= null;
		
		/// <summary>
		/// Fulfilments less unfulfilments so far (for a volume, the colliders inside it);
		/// ConditionCounterCondition counts toward it.
		/// </summary>
		[HideInInspector]
		public int triggeredCount							= 0;
		
		#endregion Public
		
		
		
		
		
		#region Events
		
		private void OnTriggerEnter(Collider other)
		{
			SetConditionFulfilled(true, other);
		}
		
		private void OnTriggerExit(Collider other)
		{
			SetConditionUnfulfilled(other);
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		/// <summary>
		/// Fulfilled, performs every action for other; not fulfilled, is the same as
		/// SetConditionUnfulfilled.
		/// </summary>
		protected void SetConditionFulfilled(bool fulfilled, Collider other)
		{
			if (!fulfilled)
			{
				SetConditionUnfulfilled(other);
				return;
			}
			
			triggeredCount++;
			for (int i = 0; i < actions.Length; i++)
			{
				actions[i].Perform(other);
			}
		}
		
		protected void SetConditionUnfulfilled(Collider other)
		{
			triggeredCount--;
			for (int i = 0; i < actions.Length; i++)
			{
				actions[i].Undo(other);
			}
		}
		
		#endregion Functions
		
		
	}
}
