/*
 * Server scene context for the auction level that exposes its generic base members as
 * auction-specific types. Each property casts or looks up on first access and caches the result,
 * so the work runs once. If the base object is not of the auction type, the explicit cast throws
 * InvalidCastException.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionSceneContext : ServerSceneContext
    {
        public override string LevelName
        {
            get { return "Auction"; }
        }

        AuctionRules m_AuctionRules;

        public AuctionRules AuctionRules
        {
            get
            {
                if (m_AuctionRules == null)
                {
                    // AuctionRules.Instance reads this property when a server context is present.
                    m_AuctionRules = (AuctionRules) GameRules;
                }

                return m_AuctionRules;
            }
        }

        AuctionNetworking m_AuctionNetworking;

        public AuctionNetworking Networking
        {
            get
            {
                if (m_AuctionNetworking == null)
                {
                    m_AuctionNetworking = (AuctionNetworking) LevelNetworking;
                }

                return m_AuctionNetworking;
            }
        }

        AuctionCameraController m_AuctionCameraController;

        public AuctionCameraController SpecificCameraController
        {
            get
            {
                if (m_AuctionCameraController == null)
                {
                    m_AuctionCameraController = (AuctionCameraController) CameraController;
                }

                return m_AuctionCameraController;
            }
        }

        AuctionPlayerManager m_SpecificPlayerManager;

        public AuctionPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    // AuctionPlayer reads widget display mode and offsets from the manager through
                    // this property.
                    m_SpecificPlayerManager = (AuctionPlayerManager) PlayerManager;
                }

                return m_SpecificPlayerManager;
            }
        }

        AuctionServerUI m_AuctionServerUI;

        public AuctionServerUI AuctionServerUI
        {
            get
            {
                if (m_AuctionServerUI == null)
                {
                    // Searched among this object's children and not cast from a base member.
                    m_AuctionServerUI = GetComponentInChildren<AuctionServerUI>();
                }

                return m_AuctionServerUI;
            }
        }
    }
}
