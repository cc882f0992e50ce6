/*
 * Auction game-rules asset with a debug coin flag and a voice-over delay pair. A static Instance
 * finds the rules once from the server or client scene context and caches them.
 */
using Frantics.Boosts;
using Frantics.Core;
using UnityEngine;

namespace Frantics.Auction
{
    [CreateAssetMenu(menuName = "Game rules/Auction")]
    public class AuctionRules : GameRules
    {
        public bool DBG_AddCoins;
        public Vector2 FoxVOAboutItemsDelay;

        public AuctionRules()
        {
            // Default for newly created assets; serialized values replace it on load.
            FoxVOAboutItemsDelay = new Vector2(5f, 8f);
        }

        static AuctionRules m_CurrentRules;

        public static AuctionRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    var serverAuctinSceneContext = FindObjectOfType<AuctionSceneContext>();
                    m_CurrentRules = serverAuctinSceneContext == null
                        ? FindObjectOfType<AuctionClientSceneContext>().AuctionRules
                        : serverAuctinSceneContext.AuctionRules;
                }

                return m_CurrentRules;
            }
        }
    }
}
