/*
 * Contracts through which objects are given the heavy scene's shared and client contexts via
 * settable properties.
 */
using Frantics.Core;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Heavy
{
    public interface IHeavySceneContextInjector
    {
        HeavySceneContext HeavySceneContext { get; set; }
    }

    public interface IHeavyClientSceneContextInjector
    {
        HeavyClientSceneContext HeavyClientSceneContext { get; set; }
    }
}
