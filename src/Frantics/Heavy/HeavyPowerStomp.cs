/*
 * A stomp variant whose impulse force comes from the rules singleton instead of Initialize.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyPowerStomp : HeavyStomp
    {
        protected override float GetStompForce()
        {
            return HeavyRules.Instance.StompPowerForce;
        }
    }
}
