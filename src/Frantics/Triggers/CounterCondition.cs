using UnityEngine;

namespace Frantics.Triggers
{
	/// <summary>
	/// A condition on a count: it is fulfilled when the count comes to compare with the target by
	/// the comparison method, and unfulfilled when it stops comparing so. Subclasses step the count.
	/// </summary>
	public class CounterCondition : BaseCondition
	{
		
		#region Public
		
		[Header("'Counter' Specific Settings")]
		public int count									= 0;
		public ComparisonMethod comparisonMethod			= ComparisonMethod.EQUAL;
		public int targetCount								= 0;
		
		#endregion Public
		
		
		#region Private
		
		private bool m_Holds								= false;
		
		#endregion Private
		
		
		
		
		
		#region Events
		
		/// <summary>
		/// A count that already compares with the target fulfils the condition once base setup has run.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			CheckCount();
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		public void IncreaseCount()
		{
			count++;
			CheckCount();
		}
		
		public void DecreaseCount()
		{
			count--;
			CheckCount();
		}
		
		private void CheckCount()
		{
			bool holds;
			switch (comparisonMethod)
			{
				case ComparisonMethod.LESS_THAN:
					holds = count < targetCount;
					break;
				case ComparisonMethod.GREATER_THAN:
					holds = count > targetCount;
					break;
				default:
					holds = count == targetCount;
					break;
			}
			
			if (holds == m_Holds)
			{
				return;
			}
			
			m_Holds = holds;
			if (holds)
			{
				SetConditionFulfilled(true, cachedCollider);
			}
			else
			{
				SetConditionUnfulfilled(cachedCollider);
			}
		}
		
		#endregion Functions
		
		
	}
}
