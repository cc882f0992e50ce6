/*
 * Client scene context for the auction level. It exposes the base GameRules and LevelNetworking
 * cast to their auction types and caches each cast on first access.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionClientSceneContext : ClientSceneContext
    {
        public override string LevelName { get { return "Auction"; } }

        private AuctionRules m_AuctionRules;
        private AuctionNetworking m_AuctionNetworking;

        public AuctionRules AuctionRules
        {
            get
            {
                // A mismatched type throws InvalidCastException on first access. If GameRules is
                // still null, the cast is retried on every access.
                if(m_AuctionRules == null)
                {
                    m_AuctionRules = (AuctionRules)GameRules;
                }

                return m_AuctionRules;
            }
        }

        public AuctionNetworking Networking
        {
            get
            {
                if(m_AuctionNetworking == null)
                {
                    m_AuctionNetworking = (AuctionNetworking)LevelNetworking;
                }
                return m_AuctionNetworking;
            }
        }
    }
}
