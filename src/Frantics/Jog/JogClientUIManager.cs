/*
 * Contracts that expose settable jog scene contexts, shared and client, so they can be injected
 * into objects that need them.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Jog
{
    public interface IJogSceneContextInjector
    {
        JogSceneContext JogSceneContext { get; set; }
    }

    public interface IJogClientSceneContextInjector
    {
        JogClientSceneContext JogClientSceneContext { get; set; }
    }
}
