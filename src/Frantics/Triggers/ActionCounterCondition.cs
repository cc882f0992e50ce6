/*
 * Makes the inherited count follow the linked action's triggeredCount, with at most one
 * IncreaseCount or DecreaseCount call per frame and nothing called when the two are equal.
 */
namespace Frantics.Triggers
{
	public class ActionCounterCondition : CounterCondition
	{
		
		#region Public
		
		public BaseAction action							= null;
		
		#endregion Public
		
		
		
		
		
		#region Events
		
		private void Update()
		{
			if (action.triggeredCount > count)
			{
				IncreaseCount();
			}
			else if (action.triggeredCount < count)
			{
				DecreaseCount();
			}
		}
		
		#endregion Events
		
		
		
		
		
	}
}
