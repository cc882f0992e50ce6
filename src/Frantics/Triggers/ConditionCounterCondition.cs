/*
 * A counter condition that mirrors another condition's triggered count, stepping its own count
 * toward it once per frame.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public class ConditionCounterCondition : CounterCondition
    {
        public BaseCondition condition;

        void Update()
        {
            // The count moves one step per Update, so a gap of three takes three frames to close.
            if (condition.triggeredCount > count)
            {
                IncreaseCount();
            }
            else if (condition.triggeredCount < count)
            {
                DecreaseCount();
            }
        }
    }
}
