/*
 * Event carrying a player's updated data together with the string Guid that identifies that
 * player.
 */
using GalvoNor;
using Frantics.Core;

namespace Frantics  
{
    public class OnPlayerDataUpdated : KNBaseEvent
    {
        public string Guid;
        public PlayerData Data;
   }
}
