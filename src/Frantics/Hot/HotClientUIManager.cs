/*
 * Defines the hot scene's context slots, a finish client state, the slots a vehicle part can be
 * mounted in, the part types, and the contract each part exposes.
 */
using Frantics.Core;
using Frantics.Heavy;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Hot
{
    public enum HotUIClientStates : byte
    {
        REACHED_FINISH = 100
    }

    /// <summary>
    /// Both wheel slots take WHEELS parts, so the two enums diverge after that point: BOOST_ITEM is
    /// 4 here but 3 as a part type, and casting between them by value gives the wrong member.
    /// </summary>
    public enum HotVehiclePartPosition : byte
    {
        FRAME,
        ENGINE,
        DRIVE_WHEELS,
        SUPPORT_WHEELS,
        BOOST_ITEM
    }

    public enum HotVehiclePartType : byte
    {
        FRAME,
        ENGINE,
        WHEELS,
        BOOST_ITEM
    }

    public interface IHotSceneContextInjector
    {
        HotSceneContext HotSceneContext { get; set; }
    }

    public interface IHotClientSceneContextInjector
    {
        HotClientSceneContext HotClientSceneContext { get; set; }
    }

    public interface IHotVehiclePart
    {
        HotVehiclePartType PartType { get; }
        bool IsDefault { get; }
        Transform Transform { get; }
        Rigidbody2D Body { get; }
        Transform Visuals { get; }
    }
}
