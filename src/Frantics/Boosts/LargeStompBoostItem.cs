/*
 * Boost item whose only specialisation is reporting the LargeStomp boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class LargeStompBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.LargeStomp; } }
    }
}
