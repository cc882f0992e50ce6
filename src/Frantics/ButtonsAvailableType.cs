/*
 * Bit flags for available buttons; ALL equals all seven button bits combined.
 */
using System;

namespace Frantics
{
    [Flags]
    public enum ButtonsAvailableType
    {
        NONE = 0b0,
        TRIANGLE = 0b1,
        SELECT = 0b10,
        CIRCLE = 0b100,
        CROSS = 0b1000,
        SQUARE = 0b10000,
        L1 = 0b100000,
        R1 = 0b1000000,
        ALL = 0b1111111
    }
}
