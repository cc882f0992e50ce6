/*
 * Declares the final scene's player types, its client UI states, and the settable slots through
 * which the shared and client final contexts are handed to objects.
 */
using DG.Tweening;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using LansaRex;
using UnityEngine;

namespace Frantics.Final
{
    /// <summary>
    /// Values are pinned explicitly from 0 to 14 and stored as a byte, so reordering the members
    /// does not change any stored value.
    /// </summary>
    public enum FinalPlayerType : byte
    {
        Normal = 0,
        Icicle = 1,
        Lock = 2,
        Heavy = 3,
        Psycho = 4,
        Rocket = 5,
        Jog = 6,
        Trappy = 7,
        Hot = 8,
        Bouncy = 9,
        Chu = 10,
        Kings = 11,
        Chair = 12,
        Bike = 13,
        Flap = 14
    }

    public enum FinalUIClientStates : byte
    {
        AUCTION = (byte)UIClientStates.HIGHEST + 1,
        BID_ITEM,
        WIN,
        LOSE,
    }

    public interface IFinalSceneContextInjector
    {
        FinalSceneContext Final { get; set; }
    }

    public interface IFinalClientSceneContextInjector
    {
        FinalClientSceneContext FinalClientSceneContext { get; set; }
    }
}
