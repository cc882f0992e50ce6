/*
 * Bit flags with one bit each, so states combine; for example, Idle | Talking is 3.
 */
using System;
using UnityEngine;

namespace Frantics.TheFox
{
    [Flags]
    public enum FoxState
    {
        None = 0,
        Idle = 1 << 0,
        Talking = 1 << 1,
        Sitting = 1 << 2,
        HoldingGun = 1 << 3,
        DisableALLAdditives = 1 << 4,
        TalkFacials = 1 << 5

    }
}
