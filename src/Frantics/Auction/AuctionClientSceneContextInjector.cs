/*
 * Extension method that fills an object's AuctionClientSceneContext from the GameObject or its
 * nearest parent, logging a game warning when none is found.
 */
using UnityEngine;

namespace Frantics.Auction
{
    public static class AuctionClientSceneContextInjector
    {
        public static void Inject(this IAuctionClientSceneContextInjector context, GameObject gameObject)
        {
            context.AuctionClientSceneContext = gameObject.GetComponentInParent<AuctionClientSceneContext>();

            if (context.AuctionClientSceneContext == null)
            {
                D.GameWarning.Invoke("Missing " + typeof(AuctionSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
