/*
 * Places one pooled coin at a spawn point for each player and later hands them all back to the
 * pool. SpawnCoins runs Init on its first call so the injected scene context is present. It then
 * rents, scales, activates, sets up, parents and positions each coin, and keeps it in m_Coins.
 * ClearCoins walks that list to deactivate and return every coin, then empties it.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;
using Frantics.MiteMex;

namespace Frantics.Hot
{
    public class HotCoinSpawner : BaseGameObject, IHotSceneContextInjector
    {
        #region Fields

        [SerializeField]
        private SpawnManager m_Spawn;

        private bool m_IsInitialized = false;

        private List<PickupCoin> m_Coins = new List<PickupCoin>();

        #endregion

        #region Properties

        public HotSceneContext HotSceneContext { get; set; }

        #endregion

        #region Methods

        void Init()
        {
            this.Inject(gameObject);

            m_IsInitialized = true;
        }

        public void SpawnCoins()
        {
            if (!m_IsInitialized)
            {
                Init();
            }

            int playerCount = HotSceneContext.PlayerManager.PlayerCount;
            // Called with the player count before the loop draws one spawn point per player.
            m_Spawn.Init(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                Vector3 spawnPoint = m_Spawn.GetNextSpawnPoint().position;

                PickupCoin coin = HotSceneContext.PoolManager.RentCoin();

                // ridiculously small so we need to boost it a little
                coin.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                coin.gameObject.SetActive(true);

                coin.Setup(
                    false,
                    false,
                    false,
                    false,
                    0.38f
                );
                // Position is set after parenting, so the coin sits at the spawn point in world
                // space.
                coin.transform.SetParent(this.transform);
                coin.transform.position = spawnPoint;

                m_Coins.Add(coin);
            }
        }

        public void ClearCoins()
        {
            foreach (PickupCoin coin in m_Coins)
            {
                coin.gameObject.SetActive(false);
                HotSceneContext.PoolManager.ReturnCoin(coin);
            }

            m_Coins.Clear();
        }

        #endregion
    }
}
