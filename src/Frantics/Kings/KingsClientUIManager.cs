/*
 * Contracts through which objects receive the kings scene's shared and client contexts via
 * settable properties.
 */
using UnityEngine;
using Frantics.UIClient;
using Frantics.UIServer;

namespace Frantics.Kings
{
    public interface IKingsSceneContextInjector
    {
        KingsSceneContext KingsSceneContext { get; set; }
    }

    public interface IKingsClientSceneContextInjector
    {
        KingsClientSceneContext KingsClientSceneContext { get; set; }
    }
}
