using ExitGames.Client.Photon;
using Frantics.UIClient;
using Frantics.UIServer;
using PhotonWrapper;
using PhotonWrapper.Client;
using UnityEngine;

namespace Frantics.Psycho
{
    /// <summary>
    /// Gives a component a slot for the Psycho scene's shared context.
    /// </summary>
    public interface IPsychoSceneContextInjector
    {
        PsychoSceneContext PsychoSceneContext { get; set; }
    }

    /// <summary>
    /// Client-side counterpart of IPsychoSceneContextInjector.
    /// </summary>
    public interface IPsychoClientSceneContextInjector
    {
        PsychoClientSceneContext PsychoClientSceneContext { get; set; }
    }
}
