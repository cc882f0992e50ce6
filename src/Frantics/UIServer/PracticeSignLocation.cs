/*
 * LeftCorner is -1 and RightCorner is 1, so the sign alone picks the side.
 */
using UnityEngine;

namespace Frantics.UIServer
{
    public enum PracticeSignLocation
    {
        LeftCorner = -1,
        RightCorner = 1
    }
}
