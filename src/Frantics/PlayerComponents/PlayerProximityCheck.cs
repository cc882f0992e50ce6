/*
 * Finds the other active players near a given player, either returning every one within a range or
 * tracking only the nearest. Distances are compared squared against the square of the range. The
 * player manager is taken from the injected scene context in Start, so neither query can run
 * before Start. The nearest-player check remembers its last answer in a field. It raises a
 * ClosestPlayerUpdate event only when that answer changes, including a change to nobody in range.
 */
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.PlayerComponents 
{
    [RequireComponent(typeof(ServerPlayer))]
    public class PlayerProximityCheck : ExtendedMonoBehaviour, ISceneContextInjector
    {
        private ServerPlayerManager m_PlayerManager;
        /// <summary>
        /// Last nearest player reported by CheckClosestPlayerWithinRangeForID. There is one field
        /// per component, whatever playerID the calls pass.
        /// </summary>
        private ServerPlayer m_CurrentClosestPlayer;

        public ServerSceneContext SceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // Fills SceneContext from this object so that Start can read the player manager from
            // it.
            this.Inject( gameObject );
        }

        protected override void Start ()
        {
            base.Start();
            m_PlayerManager = SceneContext.PlayerManager;
        }

        /// <summary>
        /// The range test is strict, so players exactly at the range are left out: with range 3 the
        /// limit is 9, and a squared distance of 9 does not count. The result follows the order of
        /// the manager's player list.
        /// </summary>
        public List<ServerPlayer> GetAllPlayersWithinRangeUnsorted ( int playerID , float range )
        {
            List<ServerPlayer> list = new List<ServerPlayer>();

            var currentPosition = m_PlayerManager.GetPlayerFromIndex(playerID).transform.position;
            List<ServerPlayer> players = m_PlayerManager.Players;
            // The loop index is used as the player index, so skipping i == playerID leaves out the
            // caller.
            for (var i = 0; i < players.Count; i++)
            {
                //Skip calling player
                if (i == playerID)
                    continue;

                ServerPlayer player = m_PlayerManager.GetPlayerFromIndex(i);

                //Skip if player is inactive
                if(!player.IsActive)
                    continue;
                
                // Squared distance avoids a square root; for a non-negative range, comparing it
                // with range * range gives the same test as comparing distance with range.
                var sqrMag = (player.transform.position - currentPosition).sqrMagnitude;

                if (sqrMag < (range * range))
                    list.Add(player);
            }
            
            return list;
        }

        public void ClearClosestPlayer () {
            m_CurrentClosestPlayer = null;
        }
        
        public void CheckClosestPlayerWithinRangeForID ( int playerID , float range )
        {
            var currentPosition = m_PlayerManager.GetPlayerFromIndex(playerID).transform.position;
            List<ServerPlayer> players = m_PlayerManager.Players;

            // closestDist starts at MaxValue so the first in-range player always becomes the
            // candidate; -1 marks that none was found.
            float closestDist = float.MaxValue;
            int closestPlayerIndex = -1;
            for (var i = 0; i < players.Count; i++)
            {
                //Skip calling player
                if (i == playerID)
                    continue;

                ServerPlayer player = m_PlayerManager.GetPlayerFromIndex(i);
                
                //Skip if player is inactive
                if(!player.IsActive)
                    continue;
                
                var sqrMag = (player.transform.position - currentPosition).sqrMagnitude;

                // On a tie the lower index wins, because a later equal distance is not strictly
                // smaller.
                if (sqrMag < (range * range) && sqrMag < closestDist)
                {
                    closestDist = sqrMag;
                    closestPlayerIndex = i;
                }
            }
            
            //Check if we didnt' find any players to come close to
            if (closestPlayerIndex == -1)
            {
                // Nobody was reported before, so nothing changed and no event is raised.
                if(m_CurrentClosestPlayer == null)
                    return;

                m_CurrentClosestPlayer = null;
                // Raised with a null closestPlayer to signal that the caller no longer has anyone
                // in range.
                KNEvents.Instance.Raise(new ClosestPlayerUpdate {IDCompared = playerID, closestPlayer = m_CurrentClosestPlayer });

                return;
            }
            
            ServerPlayer closestPlayerInList = m_PlayerManager.GetPlayerFromIndex(closestPlayerIndex);

            // Same nearest player as last time, so the event is skipped.
            if (closestPlayerInList == m_CurrentClosestPlayer)
                return;
            
            m_CurrentClosestPlayer = closestPlayerInList;
            
            KNEvents.Instance.Raise(new ClosestPlayerUpdate {IDCompared = playerID, closestPlayer = m_CurrentClosestPlayer });
        }
        
		/// <summary>
		/// Event payload holding the ID the search was made for and its nearest player, or null.
		/// </summary>
		public class ClosestPlayerUpdate : KNBaseEvent
		{
			public int IDCompared;
			public ServerPlayer closestPlayer;
        }
    }
}
