/*
 * Selects less-than, equal or greater-than when comparing two values.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public enum ComparisonMethod
    {
        LESS_THAN, EQUAL, GREATER_THAN
    }
}
