/*
 * Walk client states after the shared ones: SHOW_GAMELIST is 22 and SHOW_TACTICAL is 23.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Walk
{
    public enum WalkUIClientStates : byte
    {
        SHOW_GAMELIST = (byte)UIClientStates.HIGHEST + 1,
        SHOW_TACTICAL,
    }
}
