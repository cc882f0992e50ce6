/*
 * A stomp variant that takes its cooldown and range from the shared rules singleton instead of the
 * values passed to Initialize, and keeps the base force.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyLargeStomp : HeavyStomp
    {
        protected override float GetStompCooldown()
        {
            return HeavyRules.Instance.StompLongCooldownTime;
        }

        protected override float GetStompRange()
        {
            return HeavyRules.Instance.StompLongRange;
        }
    }
}
