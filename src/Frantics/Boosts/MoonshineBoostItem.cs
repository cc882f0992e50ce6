/*
 * Moonshine boost item that always passes true to the base detach, whatever value the caller
 * supplied.
 */
using UnityEngine;

namespace Frantics.Boosts
{
    public class MoonshineBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.Moonshine; } }

        public override void DetachedFromPlayer(bool destroySelf = false)
        {
            base.DetachedFromPlayer(true);
        }
        
    }
}
