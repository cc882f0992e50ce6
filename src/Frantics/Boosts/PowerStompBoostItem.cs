/*
 * Boost item whose only specialisation is reporting the PowerStomp boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class PowerStompBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.PowerStomp; } }
    }
}
