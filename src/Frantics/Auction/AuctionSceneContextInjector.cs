/*
 * Extension that fills a component's AuctionSceneContext from the nearest parent context, inactive
 * ones included, and logs a warning and leaves it null when none is found.
 */
using System;
using System.Reflection;
using Frantics.Core;
using GalvoNor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Frantics.Auction
{
    public static class IAuctionSceneContextInjectorExtensions
    {
        public static void Inject(this IAuctionSceneContextInjector context, GameObject gameObject)
        {
            context.AuctionSceneContext = gameObject.GetComponentInParent<AuctionSceneContext>(true);
            if (context.AuctionSceneContext == null)
            {
                global::D.GameWarning("Missing " + typeof(AuctionSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
