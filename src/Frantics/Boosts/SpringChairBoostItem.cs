/*
 * Boost item whose only specialisation is reporting the SpringChair boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class SpringChairBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.SpringChair; } }
    }
}
