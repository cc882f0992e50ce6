/*
 * Boost item whose only specialisation is reporting the QuickParachute boost type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class QuickParachuteBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.QuickParachute; } }
        
    }
}
