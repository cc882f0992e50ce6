using ExitGames.Client.Photon;
using Frantics.Cust;
using Frantics.UIClient;
using Frantics.UIServer;
using PhotonWrapper;
using PhotonWrapper.Client;
using UnityEngine;

namespace Frantics.Ice
{
    /// <summary>
    /// Gives a component a slot for the Ice scene's shared context.
    /// </summary>
    public interface IIceSceneContextInjector
    {
        IceSceneContext IceSceneContext { get; set; }
    }

    /// <summary>
    /// Client-side counterpart of IIceSceneContextInjector.
    /// </summary>
    public interface IIceClientSceneContextInjector
    {
        IceClientSceneContext IceClientSceneContext { get; set; }
    }
}
