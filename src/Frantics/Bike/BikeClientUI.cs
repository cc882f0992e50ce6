/*
 * Bike-specific client UI that, on Awake, finds its BikeClientSceneContext in its parent chain and
 * keeps it.
 */
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Bike
{
    public class BikeClientUI : UIClientGameSpecific, IBikeClientSceneContextInjector
    {
        public BikeClientSceneContext BikeClientSceneContext { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }
    }
}
