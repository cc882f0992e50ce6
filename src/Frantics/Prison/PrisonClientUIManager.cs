/*
 * Declares the prison scene's context slots and the client UI states specific to the prison.
 */
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LansaRex;

namespace Frantics.Prison
{
    public interface IPrisonSceneContextInjector
    {
        PrisonSceneContext PrisonSceneContext { get; set; }
    }

    public interface IPrisonClientSceneContextInjector
    {
        PrisonClientSceneContext PrisonClientSceneContext { get; set; }
    }

    /// <summary>
    /// Members follow HIGHEST in order, so CUSTOM_STATE is 22 and FOX_INTRO is 27; inserting a
    /// member renumbers every member after it.
    /// </summary>
    public enum PrisonUIClientStates : byte
    {
        CUSTOM_STATE = (byte)UIClientStates.HIGHEST + 1,
        WON_2CROWNS,
        WON_1CROWN,
        WON_NOTHING,
        TITLE,
        FOX_INTRO
    }
}
