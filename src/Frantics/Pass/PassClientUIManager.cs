using ExitGames.Client.Photon;
using GameLogic;
using Frantics.Passive;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using PhotonWrapper;
using PhotonWrapper.Client;
using UnityEngine;
using UnityEngine.UI;
using static GameLogic.FranticsExplosionActor;
using static SALSA_Update;
using DG.Tweening;

namespace Frantics.Pass
{
    /// <summary>
    /// The property type is PassServerSceneContext, while the property name leaves out "Server".
    /// </summary>
    public interface IPassSceneContextInjector
    {
        PassServerSceneContext PassSceneContext { get; set; }
    }

    /// <summary>
    /// Client-side counterpart of IPassSceneContextInjector.
    /// </summary>
    public interface IPassClientSceneContextInjector
    {
        PassClientSceneContext PassClientSceneContext { get; set; }
    }
}
