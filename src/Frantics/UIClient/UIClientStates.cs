/*
 * Shared client UI states. HIGHEST, currently 21, marks the end of the list, and each mode enum
 * numbers its own states from HIGHEST + 1.
 */
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.UIClient
{
    public enum UIClientStates : byte
    {
        EMPTY,
        INTRO,
        LOOK_AT_TV,
        WAIT_FOR_OTHER_PLAYERS,
        WIN_ROUND,
        LOSE_ROUND,
        WIN_GAME,
        LOSE_GAME,
        ACTION_BUTTON,
        ACTION_LAUNCHER,
        ACTION_SWIPE,
        DEAD,
        PLAYER_CHOICE,
        SABOTAGE_TIMER,
        NOT_ENOUGH_COINS,
        GENERIC_TIMER,
        DISABLE_GAME,
        CALIBRATE,
        MOVEMENT,
        RECONNECT,
        SKIP_BUTTON,

        /// <summary>
        /// Must stay last; inserting a member before it shifts every mode state derived from it.
        /// </summary>
        HIGHEST
    };
}
