/*
 * Auction server UI that fills its AuctionSceneContext from a parent during Awake, after base
 * setup.
 */
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionServerUI : UIServerGameSpecific, IAuctionSceneContextInjector
    {
        public AuctionSceneContext AuctionSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }
    }
}
