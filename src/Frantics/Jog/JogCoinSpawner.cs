using Frantics.MiteMex;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    /// <summary>
    /// Places pickup coins on random lanes, lifted to sit on top of any static obstacle there.
    /// </summary>
    public class JogCoinSpawner : BaseGameObject, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private PickupCoin m_CoinPrefab;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        #region debug
        [ContextMenu("SpawnDebugCoins")]
        void SpawnDebugCoins()
        {
            // Debug aid: 50 coins spread over the first 500 units of the track.
            SpawnRandomCoins(50, 500f);
        }
        #endregion       

        /// <summary>
        /// Instanciate count at random location over the available lanes
        /// </summary>
        /// <param name="count">Amount of coins to create</param>
        /// <param name="maxDistance">Maximum travel to consider a coin being "near"</param>
        public void SpawnRandomCoins(int count, float maxDistance)
        {
            for (int i = 0; i < count; i++)
            {
                // The int overload of Random.Range excludes its max, so lanes run from 0 to
                // NumLanes - 1, and distance lies in [0, maxDistance].
                SpawnCoin(Random.Range(0, this.JogSceneContext.LaneManager.NumLanes), Random.value * maxDistance);
            }
        }

        /// <summary>
        /// Instanciate a coin and place it above the ground if obstacles
        /// </summary>
        /// <param name="lane">Which lane to put it in</param>
        /// <param name="distance">How far from the start this coin is being placed</param>
        void SpawnCoin(int lane, float distance)
        {
            PickupCoin coin = Instantiate(m_CoinPrefab, this.transform);
            Vector3 laneCoinPosition = this.JogSceneContext.LaneManager.GetLaneLocalPosition(lane);
            // Only the forward axis is overwritten; x and y keep the lane's local position.
            laneCoinPosition.z = distance;
            // Raises the coin by the obstacle height at that spot so it does not end up inside the
            // obstacle.
            float extraHeight = this.JogSceneContext.ObstacleManagerStatic.GetHeightAtLocation(lane, laneCoinPosition);
            coin.transform.localPosition = laneCoinPosition + new Vector3(0f, extraHeight, 0f);
        }
    }
}
