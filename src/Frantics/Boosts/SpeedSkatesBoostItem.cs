/*
 * Boost item whose only specialisation is reporting the SpeedSkates boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class SpeedSkatesBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.SpeedSkates; } }
    }
}
