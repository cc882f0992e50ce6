/*
 * Declares the rocket scene's context slots, a finish client state, and the position, type and
 * physics body contract for rocket parts.
 */
using Frantics.Core;
using Frantics.Heavy;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Rocket
{
    public enum ERocketClientUIState : byte
    {
        REACHED_FINISH = 100
    }

    /// <summary>
    /// Mirrors RocketPartType name for name, so each position and its matching type share the same
    /// value, from 0 to 3.
    /// </summary>
    public enum RocketPartPosition : byte
    {
        FRAME,
        BOOSTER,
        SPECIAL,
        BOOST_ITEM
    }

    public enum RocketPartType : byte
    {
        FRAME,
        BOOSTER,
        SPECIAL,
        BOOST_ITEM
    }

    public interface IRocketSceneContextInjector
    {
        RocketServerSceneContext Rocket { get; set; }
    }

    public interface IRocketClientSceneContextInjector
    {
        RocketClientSceneContext RocketClientSceneContext { get; set; }
    }

    public interface IRocketPart
    {
        RocketPartType PartType { get; }
        Rigidbody Body { get; }
    }
}
