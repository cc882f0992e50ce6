/*
 * Two contracts for objects that are given the shared and the client customization scene contexts
 * through settable properties.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
    public interface ICustSceneContextInjector
    {
        CustSceneContext Cust { get; set; }
    }

    public interface ICustClientSceneContextInjector
    {
        CustClientSceneContext CustClientSceneContext { get; set; }
    }
}
