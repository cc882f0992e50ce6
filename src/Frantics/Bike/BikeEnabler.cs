/*
 * Keeps an object hidden until a chosen round starts. When the scene mode differs from m_GameMode,
 * the component disables itself and registers no listener. Otherwise the object is deactivated
 * when m_EnableOnRound is above zero, and it is reactivated when a Bike_NewCircleStarted event
 * reports that round count.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Bike
{
    public class BikeEnabler : BaseGameObject, IBikeSceneContextInjector
    {
	    [SerializeField] private int m_EnableOnRound = 1;
	    [SerializeField] private EGameMode m_GameMode = EGameMode.NORMAL;
	    
        public BikeServerSceneContext BikeSceneContext { get; set; }

        protected override void Awake()
        {
	        base.Awake();
	        this.Inject(gameObject);
	        
	        if (BikeSceneContext.Config.Mode != m_GameMode)
	        {
		        enabled = false;
		        return;
	        }
	        
            KNEvents.Instance.AddListener<Bike_NewCircleStarted>(OnNewCircleStarted);

            // With m_EnableOnRound at 0 or below, the object stays active from the start.
            if (m_EnableOnRound > 0)
            {
                cachedGameObject.SetActive(false);
            }
        }

        private void OnNewCircleStarted(Bike_NewCircleStarted e)
        {
            if (e.RoundCount == m_EnableOnRound)
            {
                cachedGameObject.SetActive(true);
            }
        }
    }
}
