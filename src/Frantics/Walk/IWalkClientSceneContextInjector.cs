/*
 * Contracts that give objects the walk scene's shared and client contexts through settable
 * properties.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Walk
{
    public interface IWalkSceneContextInjector
    {
        WalkSceneContext WalkSceneContext { get; set; }
    }

    public interface IWalkClientSceneContextInjector
    {
        WalkClientSceneContext WalkClientSceneContext { get; set; }
    }
}
