/*
 * Boost item whose only specialisation is reporting the SpeedUnicycle boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class SpeedUnicycleBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.SpeedUnicycle; } }
    }
}
