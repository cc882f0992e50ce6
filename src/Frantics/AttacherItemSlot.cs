/*
 * Serializable list of body attachment slots, from head items through limbs to back and full body.
 */
using System;

namespace Frantics
{
    [Serializable]
    public enum AttacherItemSlot
    {
        HAT,
        GLASSES,
        BEARD,
        HAND_RIGHT,
        HAND_LEFT,
        LEG_RIGHT,
        LEG_LEFT,
        FOOT_RIGHT,
        FOOT_LEFT,
        BACK,
        FULL_BODY
    }
}
