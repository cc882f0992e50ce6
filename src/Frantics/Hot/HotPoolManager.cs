/*
 * Pools coin pickups: Awake injects the scene context and registers a pool for the coin prefab,
 * RentCoin hands out a pooled coin as its PickupCoin component, and ReturnCoin gives its
 * GameObject back.
 */
namespace Frantics.Hot
{
    using UnityEngine;
    using GalvoNor;
    using Frantics.MiteMex;

    public class HotPoolManager : BasePoolManager, IHotSceneContextInjector
    {

        [SerializeField]
        private GameObject m_CoinPrefab;

        public HotSceneContext HotSceneContext { get; set; }
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            CreatePoolFromPrefab(m_CoinPrefab, 0);
        }

        public PickupCoin RentCoin()
        {
            var go = RentObject(m_CoinPrefab, -1f);
            return go.GetComponent<PickupCoin>();
        }

        public void ReturnCoin(PickupCoin coinInstance)
        {
            ReturnObject(coinInstance.cachedGameObject);
        }
    }
}
