/*
 * Contracts that hand objects the pass scene's server and client contexts. The shared one is typed
 * PassServerSceneContext but is exposed as the PassSceneContext property.
 */
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Frantics.Pass
{
    public interface IPassSceneContextInjector
    {
        PassServerSceneContext PassSceneContext { get; set; }
    }

    public interface IPassClientSceneContextInjector
    {
        PassClientSceneContext PassClientSceneContext { get; set; }
    }
}
