/*
 * Event for a player's bid that records the sender, player id, stand and amount.
 */
namespace Frantics.Final
{
    using UnityEngine;
    using GalvoNor;

    public class Final_PlayerPlaceBidEvent : KNBaseEvent
    {
        public int PlayerId;
        public int Stand;
        public int Amount;

        /// <summary>
        /// The arguments come in the order player, amount, stand, unlike the field order; bidValue
        /// becomes Amount.
        /// </summary>
        public Final_PlayerPlaceBidEvent(GameObject sender, int playerId, int bidValue, int stand)
        {
            this.sender = sender;
            this.PlayerId = playerId;
            this.Stand = stand;
            this.Amount = bidValue;
        }
    }
}
